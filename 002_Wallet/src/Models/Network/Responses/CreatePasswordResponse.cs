/*
 * Response type with no members, so deserializing into it reads no fields.
 */
namespace Wallet.Models.Network.Responses
{
    public class CreatePasswordResponse
    {
    }
}
