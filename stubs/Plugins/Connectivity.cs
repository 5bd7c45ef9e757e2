// Stands in for Plugin.Connectivity (Xam.Plugin.Connectivity): CrossConnectivity.Current.IsConnected.
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static ConnectivityImplementation Current { get; } = new ConnectivityImplementation();
    }

    public class ConnectivityImplementation
    {
        public bool IsConnected => NetworkInterface.GetIsNetworkAvailable();
    }
}
