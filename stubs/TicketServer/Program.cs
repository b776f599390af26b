// Stand-in for the train-ticket backend: starts TicketServerApp on 127.0.0.1 (port from --urls, default 5090).
namespace TicketServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            TicketServerApp.Build(args).Run();
        }
    }
}
