/*
 * Request payload that pairs a customer number with a brand code.
 */
namespace Wallet
{
    public class BrandDetailBody
    {
        public string CustomerNumber { get; set; }
        public string BrandCode { get; set; }
    }
}
