using System;
using System.IO;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Wallet.Helpers
{
    /// <summary>
    /// Gets a photo (the given file, or a new one from the camera) and hands it to Success with its
    /// path and its content as Base64. A platform that can crop registers an IImageCropperWrapper,
    /// which shows the file and calls Success itself; without one the photo is used whole.
    /// </summary>
    public class ImageCropper
    {
        public Action<string, string> Success { get; set; }

        /// <summary>
        /// A retake, like a first capture, takes a new photo when no file is given.
        /// </summary>
        public async void Show(Page page, string imageFile = null, bool isRetake = false)
        {
            if (string.IsNullOrEmpty(imageFile))
            {
                try
                {
                    MediaFile photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions());
                    imageFile = photo?.Path;
                }
                catch (Exception)
                {
                    return;
                }
            }
            if (string.IsNullOrEmpty(imageFile) || !File.Exists(imageFile))
            {
                return;
            }

            var wrapper = DependencyService.Get<IImageCropperWrapper>();
            if (wrapper != null)
            {
                wrapper.ShowFromFile(this, imageFile);
                return;
            }
            Success?.Invoke(imageFile, Convert.ToBase64String(File.ReadAllBytes(imageFile)));
        }
    }
}
