using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Wallet.Views.Customize
{
    /// <summary>
    /// Wraps Content so a pinch scales it and, once zoomed in, a pan moves it. Scale never drops
    /// below 1, and translation stays between a negative bound and 0, so the content never moves
    /// right of or below its own origin.
    /// </summary>
    public class PinchToZoomContainer : ContentView
    {
        /// <summary>
        /// Scale carries over between gestures; each pinch adds to it rather than starting again
        /// from 1.
        /// </summary>
        double currentScale = 1;
        double startScale = 1;
        double xOffset = 0;
        double yOffset = 0;

        public PinchToZoomContainer()
        {
            var pinchGesture = new PinchGestureRecognizer();
            pinchGesture.PinchUpdated += PinchGesture_PinchUpdated;
            GestureRecognizers.Add(pinchGesture);

            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(panGesture);
        }

        void PinchGesture_PinchUpdated(object sender, PinchGestureUpdatedEventArgs e)
        {
            if (e.Status == GestureStatus.Started)
            {
                // Store the current scale factor applied to the wrapped user interface element,
                // and zero the components for the center point of the translate transform.
                startScale = Content.Scale;
                // Top-left anchor makes the scale grow from (0,0). The translation math and the
                // clamp ranges below assume this.
                Content.AnchorX = 0;
                Content.AnchorY = 0;
            }
            if (e.Status == GestureStatus.Running)
            {
                // Calculate the scale factor to be applied.
                currentScale += (e.Scale - 1) * startScale;
                currentScale = Math.Max(1, currentScale);

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the X pixel coordinate.
                double renderedX = Content.X + xOffset;
                // Example: Width 400, Content.Width 400, startScale 2, renderedX -200 gives deltaX
                // -0.5 and deltaWidth 0.5. A ScaleOrigin.X of 0.5 then gives originX (0.5 + 0.5) *
                // 0.5 = 0.5.
                double deltaX = renderedX / Width;
                double deltaWidth = Width / (Content.Width * startScale);
                double originX = (e.ScaleOrigin.X - deltaX) * deltaWidth;

                // The ScaleOrigin is in relative coordinates to the wrapped user interface element,
                // so get the Y pixel coordinate.
                double renderedY = Content.Y + yOffset;
                double deltaY = renderedY / Height;
                double deltaHeight = Height / (Content.Height * startScale);
                double originY = (e.ScaleOrigin.Y - deltaY) * deltaHeight;

                // Calculate the transformed element pixel coordinates.
                double targetX = xOffset - (originX * Content.Width) * (currentScale - startScale);
                double targetY = yOffset - (originY * Content.Height) * (currentScale - startScale);

                // Apply translation based on the change in origin.
                Content.TranslationX = targetX.Clamp(-Content.Width * (currentScale - 1), 0);
                Content.TranslationY = targetY.Clamp(-Content.Height * (currentScale - 1), 0);

                // Apply scale factor
                Content.Scale = currentScale;
            }
            if (e.Status == GestureStatus.Completed)
            {
                // Store the translation delta's of the wrapped user interface element.
                xOffset = Content.TranslationX;
                yOffset = Content.TranslationY;
            }
        }

        public void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Content at scale exactly 1 does not pan at all.
            if (Content.Scale == 1) return;
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Translate and ensure we don't pan beyond the wrapped user interface element bounds.
                    Content.TranslationX =
                        Math.Max(Math.Min(0, xOffset + e.TotalX), -Math.Abs((Content.Width * Content.Scale) - App.ScreenWidth));
                    Content.TranslationY =
                        Math.Max(Math.Min(0, yOffset + e.TotalY), -Math.Abs((Content.Height * Content.Scale) - App.ScreenHeight));
                    break;

                case GestureStatus.Completed:
                    // Store the translation applied during the pan
                    xOffset = Content.TranslationX;
                    yOffset = Content.TranslationY;
                    break;
            }
        }
    }
}
