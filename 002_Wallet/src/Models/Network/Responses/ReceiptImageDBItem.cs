/*
 * Record linking an integer ID and an image name to an image file name.
 */
namespace Wallet.Models.Network.Responses
{
    public class ReceiptImageDBItem
    {
        public int ID { get; set; }
        public string ImageName { get; set; }
        public string ImageFileName { get; set; }
    }
}
