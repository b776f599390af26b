/*
 * Names five profile form variants; default value zero is Standard.
 */
using Wallet.Models.Network.Requests;

namespace Wallet.Models.Network.Responses
{
    public enum ProfileFormStatus
    {
        Standard,
        Customize,
        Demo,
        LANRERO,
        CYLEBEX
    }
}
