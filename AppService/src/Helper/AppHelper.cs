using System.IO;

namespace AppService.Helper
{
    public static class AppHelper
    {
        /// <summary>
        /// Reads key from AppConfig.ini beside this assembly, the file AppService reads; a missing
        /// key gives an empty string.
        /// </summary>
        public static string GetAppConfig(string key)
        {
            var configPath = Path.Combine(Path.GetDirectoryName(typeof(AppHelper).Assembly.Location), "AppConfig.ini");
            return new AppConfigHelper(configPath).ReadConfig(key);
        }
    }
}
