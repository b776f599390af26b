/*
 * Response holding a list of MessageInfo entries, bound under the property name Messages.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Wallet.Models.Network.Responses
{
    public class GetMessagesResponse
    {
        public IList<MessageInfo> Messages { get; set; }
    }
}
