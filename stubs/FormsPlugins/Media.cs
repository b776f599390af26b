// Stand-in for Plugin.Media: the camera "takes" the picture file that the phone stand-in names (CrossMedia.PendingPhotoPath, else the setting WALLET_PHOTO_FILE); none means the user cancelled.
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        public int MaxWidthHeight { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }
    }

    public interface IMedia
    {
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static string PendingPhotoPath { get; set; }

        public static IMedia Current { get; } = new NamedFileCamera();

        class NamedFileCamera : IMedia
        {
            /// <summary>
            /// Options are ignored and no camera opens, unlike Plugin.Media; the picture is the
            /// pending path, else the setting, and is cleared after one use.
            /// </summary>
            public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
            {
                var path = PendingPhotoPath ?? Environment.GetEnvironmentVariable("WALLET_PHOTO_FILE");
                PendingPhotoPath = null;
                return Task.FromResult(string.IsNullOrEmpty(path) || !System.IO.File.Exists(path) ? null : new MediaFile(path));
            }
        }
    }
}
