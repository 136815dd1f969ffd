// Stand-in for the maker's own Braderex_Library, which no registry serves: only what InfoWindow
// calls, written from those calls.
using System.Reflection;

namespace Braderex_Library
{
    public static class AppVersionHelper
    {
        /// <summary>
        /// The running program's version, taken from its entry assembly.
        /// </summary>
        public static string GetAppVersion()
        {
            return Assembly.GetEntryAssembly()?.GetName().Version?.ToString() ?? string.Empty;
        }
    }
}
