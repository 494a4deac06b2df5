// Stand-in for Xamarin.Essentials Launcher: the URL goes to the host through Xamarin.Forms' Device.OpenUri.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Device.OpenUri(new Uri(uri));
            return Task.CompletedTask;
        }
    }
}
