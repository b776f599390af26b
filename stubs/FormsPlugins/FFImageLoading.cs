// Stand-in for FFImageLoading (Forms, Work, Transformations): CachedImage is a plain Xamarin.Forms Image; loads hand back the source's bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using FFImageLoading.Work;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    public enum LoadingPriority
    {
        Normal,
        Highest
    }

    public interface ITransformation
    {
    }

    public class ImageInformation
    {
        public int OriginalWidth { get; set; }

        public int OriginalHeight { get; set; }
    }

    public class TaskParameter
    {
        readonly string url;

        internal TaskParameter(string url)
        {
            this.url = url;
        }

        // The phone's decoder is not here: the stream holds the bytes as loaded, not re-encoded.
        public async Task<Stream> AsJPGStreamAsync(int quality = 90)
        {
            var bytes = await ImageBytes.LoadUrlAsync(url);
            return bytes == null ? null : new MemoryStream(bytes);
        }
    }
}

namespace FFImageLoading
{
    public class ImageService
    {
        public static ImageService Instance { get; } = new ImageService();

        public TaskParameter LoadUrl(string url) => new TaskParameter(url);
    }
}

namespace FFImageLoading.Transformations
{
    public class CropTransformation : ITransformation
    {
        /// <summary>
        /// Only keeps its three values; nothing applies them, so no image is cropped as the
        /// library's transformation would.
        /// </summary>
        public CropTransformation(double zoomFactor, double xOffset, double yOffset)
        {
            ZoomFactor = zoomFactor;
            XOffset = xOffset;
            YOffset = yOffset;
        }

        public double ZoomFactor { get; }

        public double XOffset { get; }

        public double YOffset { get; }
    }
}

namespace FFImageLoading.Forms
{
    public static class CachedImageEvents
    {
        public class SuccessEventArgs : EventArgs
        {
            public SuccessEventArgs(ImageInformation imageInformation)
            {
                ImageInformation = imageInformation;
            }

            public ImageInformation ImageInformation { get; }
        }

        public class ErrorEventArgs : EventArgs
        {
        }
    }

    public class CachedImage : Image
    {
        /// <summary>
        /// Placeholders, downsampling, priority and transformations are stored but never read, so
        /// none of them changes the image as in the library.
        /// </summary>
        public ImageSource LoadingPlaceholder { get; set; }

        public ImageSource ErrorPlaceholder { get; set; }

        public bool DownsampleToViewSize { get; set; }

        public LoadingPriority LoadingPriority { get; set; }

        public List<ITransformation> Transformations { get; set; } = new List<ITransformation>();

        // Raised by the phone's image renderer, which draws nothing here.
        public event EventHandler<CachedImageEvents.SuccessEventArgs> Success;

        public event EventHandler<CachedImageEvents.ErrorEventArgs> Error;

        public void ReloadImage()
        {
            var source = Source;
            Source = null;
            Source = source;
        }

        // No encoder here: both hand back the source's bytes as loaded, or null.
        public Task<byte[]> GetImageAsJpgAsync(int quality = 90, int desiredWidth = 0, int desiredHeight = 0) => ImageBytes.LoadAsync(Source);

        public Task<byte[]> GetImageAsPngAsync(int desiredWidth = 0, int desiredHeight = 0) => ImageBytes.LoadAsync(Source);
    }
}
