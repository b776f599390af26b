/*
 * Map subclass that carries a list of pins and lets callers ask for a pin's info window through an
 * event.
 */
using Xamarin.Forms.Maps;
using System.Collections.Generic;

namespace Wallet
{
    public class CustomMap : Map
    {
        public List<Pin> CustomPins { get; set; }
        public event SelectAnnotationHandler ShowInfoWindowHandler;

        public CustomMap()
        {
        }

        public CustomMap(MapSpan mapSpan) : base(mapSpan)
        {

        }

        public void ShowInfoWindow(Pin pin)
        {
            // Does nothing when no handler is subscribed.
            ShowInfoWindowHandler?.Invoke(pin);
        }
    }
}
