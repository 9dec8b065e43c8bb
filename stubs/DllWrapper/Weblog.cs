// Stand-in for the usage-log library and its server: records are appended as lines to a log file
// in the user's application-data folder, beside the user's GUID.
using System;
using System.IO;

namespace DllWrapper.Weblog
{
    /// <summary>
    /// The operation IDs of the usage-log server; WebLogInfo sends the number.
    /// </summary>
    public enum UserOperation
    {
    }

    public class WeblogWrapper
    {
        private static readonly string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Weblog");
        private static readonly object fileLock = new object();

        /// <summary>
        /// One GUID for this user, made on first use and kept across runs.
        /// </summary>
        public string GetUserGuid()
        {
            var file = Path.Combine(folder, "user.guid");
            lock (fileLock)
            {
                if (!File.Exists(file))
                {
                    Directory.CreateDirectory(folder);
                    File.WriteAllText(file, Guid.NewGuid().ToString());
                }
                return File.ReadAllText(file).Trim();
            }
        }

        public int AddUserLog(int opId, int reserved, string param, int productId, int languageId, int siteId, string version, string email, int activityId, int versionId)
        {
            return Append("UserLog", GetUserGuid(), opId, reserved, param, productId, languageId, siteId, version, email, activityId, versionId);
        }

        public int GAReport(string opId, string productName, string productVersion, string category, string action, string resultLabel, string dimension)
        {
            return Append("GA", GetUserGuid(), opId, productName, productVersion, category, action, resultLabel, dimension);
        }

        private static int Append(params object[] fields)
        {
            try
            {
                lock (fileLock)
                {
                    Directory.CreateDirectory(folder);
                    File.AppendAllText(Path.Combine(folder, "weblog.log"), string.Join("\t", fields) + Environment.NewLine);
                }
                return 0;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return 1;
            }
        }
    }
}
