/*
 * Delegate for menu callbacks that pass an integer index together with a MenuItem.
 */
using Wallet.Models;

namespace Wallet.Views.Custom
{
    public delegate void MenuHandler(int index, MenuItem menuItem);
}
