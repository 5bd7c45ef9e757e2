// Stands in for Plugin.FilePicker (Xamarin.Plugin.FilePicker): picks a file through
// Xamarin.Essentials FilePicker and hands back its name and contents.
using System.IO;
using System.Threading.Tasks;
using Plugin.FilePicker.Abstractions;

namespace Plugin.FilePicker
{
    public static class CrossFilePicker
    {
        public static FilePickerImplementation Current { get; } = new FilePickerImplementation();
    }

    public class FilePickerImplementation
    {
        // Null when the user cancels.
        public async Task<FileData> PickFile()
        {
            var result = await Xamarin.Essentials.FilePicker.PickAsync();
            if (result == null)
                return null;

            using (var stream = await result.OpenReadAsync())
            using (var memory = new MemoryStream())
            {
                await stream.CopyToAsync(memory);
                return new FileData(result.FileName, memory.ToArray());
            }
        }
    }
}

namespace Plugin.FilePicker.Abstractions
{
    public class FileData
    {
        public FileData(string fileName, byte[] dataArray)
        {
            FileName = fileName;
            DataArray = dataArray;
        }

        public string FileName { get; }

        public byte[] DataArray { get; }

        public Stream GetStream() => new MemoryStream(DataArray, false);
    }
}
