/*
 * Event data that carries a single string Key to event handlers.
 */
using System;

namespace Wallet.Scenes.NewForgotPassword
{
   public class KeyEventArgs : EventArgs {
    public string Key { get; set; }
    }
}
