// Stand-in for the maker's own Braderex_Library, which no registry serves: only what InfoWindow
// calls, written from those calls.
namespace Braderex_Library
{
    public class FileDataReader
    {
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// Downloads the text at the address as it is; a failed request or an error status throws.
        /// </summary>
        public async Task<string> ReadTextFileAsync(string url)
        {
            return await httpClient.GetStringAsync(url);
        }
    }
}
