// Stand-in for Xamarin.Essentials Browser and Launcher: no phone here, so they print what they would open.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public enum BrowserLaunchMode
    {
        SystemPreferred,
        External
    }

    public static class Browser
    {
        public static Task<bool> OpenAsync(string uri) => OpenAsync(uri, BrowserLaunchMode.SystemPreferred);

        public static Task<bool> OpenAsync(string uri, BrowserLaunchMode launchMode)
        {
            // Prints the address and reports success, where the library opens a browser.
            Console.WriteLine("[browser] open " + uri + " (" + launchMode + ")");
            return Task.FromResult(true);
        }
    }

    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[launcher] open " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.ToString());
    }
}
