/*
 * Record pairing an integer ID and a string key with a JSON text value.
 */
namespace Wallet.Models.Network.Responses
{
    public class JsonDBItem
    {
        public int ID { get; set; }
        public string Key { get; set; }
        public string JsonValue { get; set; }
    }
}
