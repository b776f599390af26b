// Stand-in for ZXing.Net.Mobile (Forms): barcodes are drawn by the served ZXing.Net; the scanner reads the code that the phone stand-in types instead of a camera.
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public int DelayBetweenAnalyzingFrames { get; set; } = 150;

        public int DelayBetweenContinuousScans { get; set; } = 1000;

        public int InitialDelayBeforeAnalyzingFrames { get; set; } = 300;
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public class ZXingBarcodeImageView : Image
    {
        string barcodeValue;
        BarcodeFormat barcodeFormat = BarcodeFormat.QR_CODE;
        EncodingOptions barcodeOptions = new EncodingOptions();

        public string BarcodeValue
        {
            get { return barcodeValue; }
            set { barcodeValue = value; Redraw(); }
        }

        public BarcodeFormat BarcodeFormat
        {
            get { return barcodeFormat; }
            set { barcodeFormat = value; Redraw(); }
        }

        public EncodingOptions BarcodeOptions
        {
            get { return barcodeOptions; }
            set { barcodeOptions = value; Redraw(); }
        }

        // The picture is drawn when it is read, so later changes to BarcodeOptions count too.
        void Redraw()
        {
            Source = new StreamImageSource { Stream = token => Task.FromResult<Stream>(new MemoryStream(Draw())) };
        }

        // A 32-bit BMP of the code, drawn by ZXing.Net.
        byte[] Draw()
        {
            var writer = new BarcodeWriterPixelData { Format = barcodeFormat, Options = barcodeOptions };
            var pixels = writer.Write(barcodeValue);
            var bmp = new MemoryStream();
            var output = new BinaryWriter(bmp);
            int imageSize = pixels.Pixels.Length;
            output.Write((byte)'B');
            output.Write((byte)'M');
            output.Write(54 + imageSize);
            output.Write(0);
            output.Write(54);
            output.Write(40);
            output.Write(pixels.Width);
            output.Write(-pixels.Height); // top-down rows
            output.Write((short)1);
            output.Write((short)32);
            output.Write(0);
            output.Write(imageSize);
            output.Write(2835);
            output.Write(2835);
            output.Write(0);
            output.Write(0);
            output.Write(pixels.Pixels);
            output.Flush();
            return bmp.ToArray();
        }
    }

    public class ZXingScannerView : View
    {
        // What the phone stand-in has typed for the camera to see; the next analysed frame reads it once.
        public static string PendingScanText { get; set; }

        bool isScanning;

        public event ScanResultDelegate OnScanResult;

        public MobileBarcodeScanningOptions Options { get; set; } = new MobileBarcodeScanningOptions();

        public bool IsAnalyzing { get; set; } = true;

        /// <summary>
        /// This is only stored here. In ZXing.Net.Mobile, setting it switches the device torch on
        /// or off.
        /// </summary>
        public bool IsTorchOn { get; set; }

        public bool IsScanning
        {
            get { return isScanning; }
            set
            {
                if (isScanning == value)
                    return;
                isScanning = value;
                // Only DelayBetweenAnalyzingFrames is read here, and
                // InitialDelayBeforeAnalyzingFrames and DelayBetweenContinuousScans are ignored,
                // whereas ZXing.Net.Mobile applies both when scanning with the camera.
                if (value)
                    Device.StartTimer(TimeSpan.FromMilliseconds(Math.Max(1, Options?.DelayBetweenAnalyzingFrames ?? 150)), AnalyzeFrame);
            }
        }

        /// <summary>
        /// This does nothing here. In ZXing.Net.Mobile it asks the camera to focus.
        /// </summary>
        public void AutoFocus()
        {
        }

        bool AnalyzeFrame()
        {
            if (!isScanning)
                return false;
            var text = PendingScanText;
            if (IsAnalyzing && text != null)
            {
                PendingScanText = null;
                // Each result is given as QR_CODE with no raw bytes or result points, whatever
                // text was typed, while the library reports the format and points it actually
                // decoded.
                OnScanResult?.Invoke(new Result(text, null, null, BarcodeFormat.QR_CODE));
            }
            return isScanning;
        }
    }

    // The overlay shows its two lines of text and a flash button.
    public class ZXingDefaultOverlay : Grid
    {
        readonly Label topText = new Label();
        readonly Label bottomText = new Label();
        readonly Button flashButton = new Button { Text = "Flash" };

        public ZXingDefaultOverlay()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            flashButton.Clicked += (sender, e) => FlashButtonClicked?.Invoke(flashButton, e);
            Children.Add(topText, 0, 0);
            Children.Add(flashButton, 0, 1);
            Children.Add(bottomText, 0, 2);
        }

        public event EventHandler FlashButtonClicked;

        public string TopText
        {
            get { return topText.Text; }
            set { topText.Text = value; }
        }

        public string BottomText
        {
            get { return bottomText.Text; }
            set { bottomText.Text = value; }
        }

        public bool ShowFlashButton
        {
            get { return flashButton.IsVisible; }
            set { flashButton.IsVisible = value; }
        }
    }
}
