/*
 * JSON shapes for a barcode lookup. The request carries a customer number and barcode, and the
 * response lists stock balances per item, each with per-location details.
 */
using System;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Wallet
{
    public class ScanForSizeBody
    {
        [JsonProperty("customerNumber")]
        public string CustomerNumber { get; set; }
        [JsonProperty("barcode")]
        public string Barcode { get; set; }
    }

    public class ScanForSizeResponse
    {
        /// <summary>
        /// ID, ImagePath and CustommerID have no JsonProperty, so Newtonsoft matches them by
        /// property name, ignoring case.
        /// </summary>
        public int ID { get; set; }
        public String ImagePath { get; set; }
        public String CustommerID { get; set; }
        [JsonProperty("stockBalance")]
        public IList<StockBalance> StockBalances { get; set; }
        /// <summary>
        /// This is non-nullable, so a missing value leaves DateTime's default.
        /// </summary>
        [JsonProperty("stockUpdateTime")]
        public DateTime StockUpdateTime { get; set; }
    }

    public class StockBalanceDetail
    {
        public int ID { get; set; }
        public int StockBalanceID { get; set; }
        /// <summary>
        /// Quantity is kept as a string exactly as received.
        /// </summary>
        [JsonProperty("qtyOnHand")]
        public string QtyOnHand { get; set; }
        [JsonProperty("locationCode")]
        public string LocationCode { get; set; }
        [JsonProperty("locationName")]
        public string LocationName { get; set; }
        [JsonProperty("locationDescription")]
        public string LocationDescription { get; set; }
        [JsonProperty("unitNo")]
        public string UnitNo { get; set; }
        [JsonProperty("countryCode")]
        public string CountryCode { get; set; }
        [JsonProperty("mall")]
        public string Mall { get; set; }
        /// <summary>
        /// Latitude and Longitude are nullable, so locations without coordinates still deserialize.
        /// </summary>
        [JsonProperty("latitude")]
        public double? Latitude { get; set; }
        [JsonProperty("longitude")]
        public double? Longitude { get; set; }
        [JsonProperty("phone")]
        public string Phone { get; set; }
        [JsonProperty("brand")]
        public string Brand { get; set; }
        [JsonProperty("brandName")]
        public string BrandName { get; set; }

        /// <summary>
        /// Distance has no JSON key mapping of its own, so it is only filled if a field of that
        /// name arrives.
        /// </summary>
        public double? Distance { get; set;}
    }

    public class StockBalance
    {
        public int ID { get; set; }
        public int ScanID { get; set; }
        [JsonProperty("barCode")]
        public string BarCode { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("color")]
        public string Color { get; set; }
        [JsonProperty("styleNo")]
        public string StyleNo { get; set; }
        [JsonProperty("size")]
        public string Size { get; set; }
        [JsonProperty("orderNo")]
        public int OrderNo { get; set; }
        [JsonProperty("details")]
        public IList<StockBalanceDetail> Details { get; set; }
    }
}
