/*
 * Exposes the app's current version, read from Xamarin.Essentials version tracking.
 */
using Xamarin.Essentials;

namespace SolsaVex.ViewModel
{
    public class VMAbout
    {
        public string CurrentVersion => VersionTracking.CurrentVersion;
    }
}
