// Stand-in for Plugin.Media (CrossMedia, IMedia, options, MediaFile): camera shots and gallery picks come from the device's `photo FILE`.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static partial class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();

        // Device hook: the file the next TakePhotoAsync / PickPhotoAsync returns; null makes it a cancelled shot/pick (null result).
        public static string NextPhoto;

        internal static string TakeNextPhoto() => Interlocked.Exchange(ref NextPhoto, null);
    }

    internal sealed class MediaImplementation : IMedia
    {
        public Task<bool> Initialize() => Task.FromResult(true);
        /// <summary>
        /// These are fixed true here; the real plugin reports whether the device has a camera and
        /// can take or pick photos.
        /// </summary>
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;
        public bool IsPickPhotoSupported => true;

        /// <summary>
        /// Ignores every option but Directory and Name and copies the file unchanged; the real
        /// plugin opens the camera and downscales the shot unless PhotoSize is Full.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            var source = CrossMedia.TakeNextPhoto();
            if (source == null)
                return Task.FromResult<MediaFile>(null);
            var home = Environment.GetEnvironmentVariable("WELDEREX_HOME");
            if (string.IsNullOrEmpty(home))
                home = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".welderex");
            var dir = Path.Combine(home, "Pictures", options?.Directory ?? "");
            Directory.CreateDirectory(dir);
            var name = options?.Name ?? "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".jpg";
            var path = Path.Combine(dir, name);
            for (var i = 1; File.Exists(path); i++)
                path = Path.Combine(dir, Path.GetFileNameWithoutExtension(name) + "_" + i + Path.GetExtension(name));
            File.Copy(source, path);
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var source = CrossMedia.TakeNextPhoto();
            if (source == null)
                return Task.FromResult<MediaFile>(null);
            if (!File.Exists(source))
                throw new FileNotFoundException(source);
            var path = Path.GetFullPath(source);
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public partial interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }

    public enum PhotoSize { Small, Medium, Large, Full }
    public enum CameraDevice { Rear, Front }
    public enum MediaPickerModalPresentationStyle { FullScreen, OverFullScreen }

    public partial class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public CameraDevice DefaultCamera { get; set; }
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }

    public partial class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public MediaPickerModalPresentationStyle ModalPresentationStyle { get; set; }
    }

    public sealed partial class MediaFile : IDisposable
    {
        private Func<Stream> _streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            _streamGetter = streamGetter;
        }

        public string Path { get; }

        public Stream GetStream() => (_streamGetter ?? throw new ObjectDisposedException(nameof(MediaFile)))();

        public void Dispose() => _streamGetter = null;
    }
}
