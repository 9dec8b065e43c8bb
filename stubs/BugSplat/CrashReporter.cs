// Stand-in for the crash-report service's client: a report is written as a text file in the temp
// folder instead of being sent to the service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace BugSplat
{
    public static class CrashReporter
    {
        private static string application;
        private static string version;

        public static event Action<Exception> exceptionHandled;

        public static bool QuietMode { get; set; }

        public static bool ExitOnError { get; set; }

        public static string UserDescription { get; set; }

        public static string Email { get; set; }

        public static List<string> AdditionalFiles { get; set; } = new List<string>();

        /// <summary>
        /// The database argument is ignored here; in BugSplat it selects the service database that
        /// reports are posted to.
        /// </summary>
        public static void Init(string database, string applicationName, string applicationVersion)
        {
            application = applicationName;
            version = applicationVersion;
        }

        public static void AppDomainUnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs e)
        {
            Report(e.ExceptionObject as Exception);
        }

        public static void DispatcherUnhandledExceptionHandler(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Report(e.Exception);
        }

        public static void TaskSchedulerUnobservedTaskExceptionHandler(object sender, UnobservedTaskExceptionEventArgs e)
        {
            Report(e.Exception);
        }

        private static void Report(Exception ex)
        {
            exceptionHandled?.Invoke(ex);
            var report = Path.Combine(Path.GetTempPath(), "crash-" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".txt");
            File.WriteAllText(report, string.Join(Environment.NewLine,
                "Application: " + application,
                "Version: " + version,
                "UserDescription: " + UserDescription,
                "Email: " + Email,
                "Exception: " + ex,
                "AdditionalFiles: " + string.Join(";", AdditionalFiles)));
            if (ExitOnError)
                Environment.Exit(1);
        }
    }
}
