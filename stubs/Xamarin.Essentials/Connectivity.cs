// Stand-in for Xamarin.Essentials Connectivity: network state from this machine's interfaces. Any
// interface that is up counts, loopback included, since the app's servers run on this machine.
using System.Linq;
using System.Net.NetworkInformation;

namespace Xamarin.Essentials
{
    public enum NetworkAccess
    {
        None,
        Internet
    }

    public static class Connectivity
    {
        public static NetworkAccess NetworkAccess =>
            NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up)
                ? NetworkAccess.Internet
                : NetworkAccess.None;
    }
}
