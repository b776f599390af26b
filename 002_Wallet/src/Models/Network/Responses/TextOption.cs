/*
 * Selectable option pairing a code with display text and a selected flag.
 */
namespace Wallet.Models.Network.Responses
{
    public class TextOption
    {
        public string Code { get; set; }

        public string DisplayText { get; set; }

        public bool Selected { get; set; }
    }
}
