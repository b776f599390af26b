/*
 * Request payload holding only a brand code string.
 */
using Newtonsoft.Json;

namespace Wallet
{
    public class NewsAndPromotionBody
    {
        public string BrandCode { get; set; }
    }
}
