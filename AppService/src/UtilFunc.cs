/*
 * Opens a URL with the system's default handler and ignores null or empty input; if Process.Start
 * throws, it retries through rundll32 with url.dll's FileProtocolHandler.
 */
using System;
using System.Diagnostics;

namespace AppService
{
    public class UtilFunc
    {
        public static void OpenWebSite(string url)
        {
            if (string.IsNullOrEmpty(url))
                return;

            try
            {
                Process.Start(url);
            }
            catch (Exception)
            {
                string dllParam = System.IO.Path.Combine(Environment.GetFolderPath(
                                    Environment.SpecialFolder.System), "url.dll");
                dllParam = dllParam + ",FileProtocolHandler " + url;
                // An exception from this second attempt is not caught and reaches the caller.
                Process.Start("rundll32.exe", dllParam);
            }
        }
    }
}
