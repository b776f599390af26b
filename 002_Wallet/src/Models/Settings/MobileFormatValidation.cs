/*
 * Pairs a mobile code with its validation pattern and a maximum input length.
 */
using Newtonsoft.Json;

namespace Wallet.Models.Settings
{
	public class MobileFormatValidation 
	{
	    [JsonProperty("code")] public string Code { get; set; } = "";
	    [JsonProperty("regEx")] public string RegEx { get; set; } = "";
	    [JsonProperty("maxLength")] public int MaxLength { get; set; } = -1;
	    /// <summary>
	    /// Zero or negative counts as unset, so the default -1 gives 20.
	    /// </summary>
	    public int GetMaxLength()
	    {
	        return MaxLength <= 0 ? 20 : MaxLength;
	    }
    }
}
