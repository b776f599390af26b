// Stand-in for the phone that runs 002_Wallet: prints the screen, reads commands from stdin.
using System;
using System.Threading;

namespace FormsHost
{
    public static class Program
    {
        public static void Main()
        {
            Phone.Setup();
            var loop = Phone.Loop;
            DateTime lastChange = DateTime.UtcNow;
            bool pending = false;

            loop.Invoke(() =>
            {
                Phone.Start();
                Console.Write(Phone.Show());
            });

            // The screen is printed again once it has settled after a change.
            loop.StartTimer(TimeSpan.FromMilliseconds(200), () =>
            {
                if (Phone.Refresh())
                {
                    lastChange = DateTime.UtcNow;
                    pending = true;
                }
                else if (pending && DateTime.UtcNow - lastChange > TimeSpan.FromMilliseconds(600))
                {
                    pending = false;
                    Console.Write(Phone.Show());
                }
                return true;
            });

            var input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var command = line;
                    loop.Invoke(() =>
                    {
                        Console.Write(Phone.Command(command));
                        lastChange = DateTime.UtcNow;
                        pending = command.Trim() != "show";
                    });
                    if (command.Trim() == "quit")
                        return;
                }
                loop.Invoke(loop.Stop);
            }) { IsBackground = true };
            input.Start();

            loop.Run();
        }
    }
}
