/*
 * Delegates for store cell actions: one passes address and position strings, the other a phone
 * number.
 */
using System;

namespace Wallet.Views.ViewCells
{
    public delegate void DistancePressed(String address, String positionString);
    public delegate void CallPressed(String number);
}
