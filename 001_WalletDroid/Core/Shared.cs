using ZXing;
using ZXing.Common;

namespace Wallet.Core
{
	public class Shared
	{
		/// <summary>
		/// Draws text as an Aztec code of about width x height pixels, 4 bytes a pixel in the order
		/// alpha, blue, green, red; the height is the byte count / 4 / width.
		/// </summary>
		public byte[] GenerateAztecCode(int width, int height, string text)
		{
			var writer = new BarcodeWriterPixelData
			{
				Format = BarcodeFormat.AZTEC,
				Options = new EncodingOptions { Width = width, Height = height, Margin = 0 }
			};
			var image = writer.Write(text);
			// ZXing gives blue, green, red, alpha; the app reads alpha first.
			var pixels = image.Pixels;
			var result = new byte[pixels.Length];
			for (int i = 0; i + 3 < pixels.Length; i += 4)
			{
				result[i] = pixels[i + 3];
				result[i + 1] = pixels[i];
				result[i + 2] = pixels[i + 1];
				result[i + 3] = pixels[i + 2];
			}
			return result;
		}
	}
}
