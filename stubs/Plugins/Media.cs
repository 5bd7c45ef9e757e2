// Stands in for Plugin.Media (Xam.Plugin.Media): picks a photo through Xamarin.Essentials MediaPicker.
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static MediaImplementation Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation
    {
        public Task<bool> Initialize() => Task.FromResult(true);

        public bool IsPickPhotoSupported => true;

        // The photo comes as the device picked it; options.PhotoSize does not resize it. Null when
        // the user cancels.
        public async Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            var result = await Xamarin.Essentials.MediaPicker.PickPhotoAsync();
            return result == null ? null : new MediaFile(result.FullPath);
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Medium
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream() => File.OpenRead(Path);
    }
}
