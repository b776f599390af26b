// Stand-in for Plugin.Messaging: the phone dialer prints the number it would call.
using System;
using Plugin.Messaging;

namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }

        void MakePhoneCall(string number);
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }
    }

    public static class CrossMessaging
    {
        public static IMessaging Current { get; } = new ConsoleMessaging();

        class ConsoleMessaging : IMessaging, IPhoneCallTask
        {
            public IPhoneCallTask PhoneDialer => this;

            /// <summary>
            /// Always true and the number is only printed; no dialer opens.
            /// </summary>
            public bool CanMakePhoneCall => true;

            public void MakePhoneCall(string number)
            {
                Console.WriteLine("[phone] call " + number);
            }
        }
    }
}
