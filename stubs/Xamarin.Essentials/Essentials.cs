// Stands in for the device side of Xamarin.Essentials: the members the app and stubs/Plugins call.
// Each one does the device's work by telling the phone stand-in what the device did (DeviceSink.Show)
// or by asking its user (DeviceSink.Ask), so this assembly does not depend on the phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Set by the phone stand-in. Show puts a line on its screen; Ask shows a question and completes
    /// with the typed answer, or null when the user cancels; AppVersion is the installed app's version.
    /// </summary>
    public static class DeviceSink
    {
        public static Action<string> Show { get; set; } = text => { };

        public static Func<string, Task<string>> Ask { get; set; } = question => Task.FromResult<string>(null);

        public static string AppVersion { get; set; }
    }

    public static class VersionTracking
    {
        public static string CurrentVersion => DeviceSink.AppVersion;

        /// <summary>
        /// Track has an empty body in this stub, whereas Xamarin.Essentials records the running
        /// version so its version history members can report it.
        /// </summary>
        public static void Track()
        {
        }
    }

    public abstract class ShareRequestBase
    {
        public string Title { get; set; }
    }

    public class ShareTextRequest : ShareRequestBase
    {
        public string Subject { get; set; }

        public string Text { get; set; }

        public string Uri { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            DeviceSink.Show($"share sheet: title \"{request.Title}\", subject \"{request.Subject}\", text \"{request.Text}\", link {request.Uri}");
            return Task.CompletedTask;
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            DeviceSink.Show("opened: " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri)
        {
            DeviceSink.Show("browser: " + uri);
            return Task.CompletedTask;
        }
    }

    public enum NavigationMode
    {
        None,
        Default,
        Bicycling,
        Driving,
        Transit,
        Walking
    }

    public class Placemark
    {
        public string CountryName { get; set; }

        public string Locality { get; set; }

        public string AdminArea { get; set; }
    }

    public class MapLaunchOptions
    {
        public NavigationMode NavigationMode { get; set; }

        public string Name { get; set; } = string.Empty;
    }

    public static class Map
    {
        public static Task OpenAsync(Placemark placemark, MapLaunchOptions options)
        {
            DeviceSink.Show($"map: \"{options.Name}\" at {placemark.Locality}, {placemark.AdminArea}, {placemark.CountryName} ({options.NavigationMode})");
            return Task.CompletedTask;
        }
    }

    public abstract class FileBase
    {
        internal FileBase(string fullPath)
        {
            FullPath = fullPath;
        }

        public string FullPath { get; }

        public string FileName => Path.GetFileName(FullPath);

        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(FullPath));
    }

    public class FileResult : FileBase
    {
        public FileResult(string fullPath) : base(fullPath)
        {
        }
    }

    public class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath) : base(fullPath)
        {
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            string attachments = "";
            foreach (var attachment in message.Attachments)
                attachments += ", attachment " + attachment.FullPath;
            DeviceSink.Show($"e-mail: to {string.Join("; ", message.To)}, subject \"{message.Subject}\", body \"{message.Body}\"{attachments}");
            return Task.CompletedTask;
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            DeviceSink.Show("call: " + number);
        }
    }

    public class PickOptions
    {
    }

    public class MediaPickerOptions
    {
    }

    public static class FilePicker
    {
        /// <summary>
        /// The options argument is ignored here, so no file type filter applies, whereas
        /// Xamarin.Essentials uses PickOptions to limit the files it offers.
        /// </summary>
        public static Task<FileResult> PickAsync(PickOptions options = null) => Pick("file picker: type the path of a file");

        internal static async Task<FileResult> Pick(string question)
        {
            string path = await DeviceSink.Ask(question);
            return string.IsNullOrWhiteSpace(path) ? null : new FileResult(path.Trim());
        }
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null) => FilePicker.Pick("photo picker: type the path of a photo");
    }
}
