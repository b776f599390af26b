/*
 * Request body sending a customer's contact preferences as code/value pairs built from Interest
 * items.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Wallet.Models.Network.Requests
{
	public class SubmitContactPrefBody
	{
		[JsonProperty("customerNumber")]
		public string CustomerNumber { get; set; }
		[JsonProperty("contactPreferences")]
		public List<CodeVal> ContactPreferences { get; set; }
	}

	public struct CodeVal
	{
		public string Code { get; set; }
		public string Value { get; set; }
        
        /// <summary>
        /// Copies the code and maps Checked to "Y" when true and "N" when false or null.
        /// </summary>
        public CodeVal(Interest interest)
        {
            Code = interest.Code;
            Value = interest.Checked.GetValueOrDefault() ? "Y" : "N";
        }
	}

}
