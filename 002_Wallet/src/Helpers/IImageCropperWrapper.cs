/*
 * Declares one operation that shows an ImageCropper for an image file.
 */
namespace Wallet.Helpers {
	public interface IImageCropperWrapper
	{
		void ShowFromFile (ImageCropper imageCropper, string imageFile);
	}
}
