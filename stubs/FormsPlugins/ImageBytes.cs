// Stand-in helper for the image plug-ins: reads the bytes of an ImageSource as a phone's image loader would, off-network except for this machine.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace FFImageLoading.Work
{
    static class ImageBytes
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        // Null when the source has nothing to read; the phone stand-in reaches no host but this machine.
        public static async Task<byte[]> LoadAsync(ImageSource source)
        {
            switch (source)
            {
                case StreamImageSource streamSource when streamSource.Stream != null:
                    using (var stream = await streamSource.Stream(CancellationToken.None))
                    {
                        if (stream == null)
                            return null;
                        var buffer = new MemoryStream();
                        await stream.CopyToAsync(buffer);
                        return buffer.ToArray();
                    }
                case FileImageSource fileSource when File.Exists(fileSource.File):
                    return await File.ReadAllBytesAsync(fileSource.File);
                case UriImageSource uriSource when uriSource.Uri != null:
                    return await LoadUrlAsync(uriSource.Uri.ToString());
                default:
                    return null;
            }
        }

        public static async Task<byte[]> LoadUrlAsync(string url)
        {
            if (!Uri.TryCreate(url, UriKind.Absolute, out var uri) || !uri.IsLoopback)
                return null;
            try
            {
                return await client.GetByteArrayAsync(uri);
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }
    }
}
