/*
 * Response type with no members, so no response fields are read into it.
 */
namespace Wallet.Models.Network.Responses
{
    public class TrackingActionResponse
    {
    }
}
