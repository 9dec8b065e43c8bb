/*
 * Sets up an application's shared services. Initialize hooks crash reporting into the AppDomain,
 * the WPF dispatcher and the task scheduler, then builds AppConfig from AppConfig.ini in the base
 * directory and starts the language service. Each service getter creates its service on first
 * call, once per AppService, under a static lock. When the crash reporter handles an exception,
 * OnBugSplatEvent shows a message and fills in the report's description, email, log line and
 * recent Linker files. Dispose resets the Messenger.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AppService.Helper;
using BugSplat;
using DllWrapper.Register;
using Messenger;
using Newtonsoft.Json;
using TS.UI.Controls;
using TS.UI.Presentations;

namespace AppService
{
    /// <summary>
    /// Read-only to outside code because the setters are protected, so values come from the
    /// constructor or a derived class.
    /// </summary>
    public class AppConfig
    {
        public string Version { get; protected set; }

        public string VersionName { get; protected set; }

        public string ProductID { get; protected set; }

        public string SiteID { get; protected set; }

        public string VersionID { get; protected set; }

        public string BuildTime { get; protected set; }

        public string Name { get; protected set; }

        public AppConfig(string version, string versionName, string productID, string siteID, string versionID, string buildTime, string name)
        {
            Version = version;
            VersionName = versionName;
            SiteID = siteID;
            ProductID = productID;
            VersionID = versionID;
            BuildTime = buildTime;
            Name = name;
        }
    }

    public class AppService: IDisposable
    {
        /// <summary>
        /// The locks are static and shared by every AppService, while the service fields they guard
        /// belong to each instance.
        /// </summary>
        private static readonly object LanguageLock;
        private ILanguageService mLanguageService;

        private static readonly object LinkerLock;
        private ILinkerService mLinkerService;

        private static readonly object WebLogLock;
        private IWebLogService mWebLogService;

        private static readonly object RegisterLock;
        private IRegisterService mRegisterService;

        private static readonly object TunesLock;
        private ITunesService mTunesService;
        private AppConfig mAppConfig;
        
        /// <summary>
        /// Order matters here. Crash handlers are attached first, so failures while reading config
        /// or language files are reported. InitBugSplat reads Application.Current, so this must run
        /// after the WPF Application exists.
        /// </summary>
        public virtual void Initialize()
        {
            InitBugSplat();
            InitAppConfig();
            InitLanguage(this.GetLanguageRegPath());
        }

        /// <summary>
        /// The default gives an empty value; derived classes override it to choose the second
        /// argument passed to the language service's Init.
        /// </summary>
        protected virtual string GetLanguageRegPath()
        {
            return "";
        }

        private void InitLanguage(string regPath)
        {
            // Goes through the lazy getter, so a language service already created by an earlier
            // GetLanguageService call is reused and initialised here.
            mLanguageService = this.GetLanguageService();
            mLanguageService.Init(mLanguagePath, regPath);
        }

        private void InitAppConfig()
        {
            // mConfigPath is set by its field initializer before any constructor body runs, so it
            // is always ready here.
            var appConfigHelper = new AppConfigHelper(mConfigPath);

            // The version comes from the entry executable, but the version ID is the last-write
            // date of this library's file, as its digits (yyyyMMdd), which WebLogInfo reads as a number.
            var version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            var versionName = appConfigHelper.ReadConfig("VersionName");
            var productID = appConfigHelper.ReadConfig("ProductID");
            var buildTime = appConfigHelper.ReadConfig("BuildTime");
            var siteID = appConfigHelper.ReadConfig("SiteID");
            
            var versionID = File.GetLastWriteTime(GetType().Assembly.Location).ToString("yyyyMMdd");

            var name = appConfigHelper.ReadConfig("Name");

            mAppConfig = new AppConfig(version, versionName, productID, siteID, versionID, buildTime, name);
        }

        public AppConfig  AppConfig => mAppConfig;

        private void InitBugSplat()
        {
            var name = "UHD";
            var version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            var displayName = Assembly.GetEntryAssembly().GetName().Name;

            CrashReporter.Init(name, displayName, version);
            CrashReporter.QuietMode = true;
            CrashReporter.ExitOnError = true;

            // Three exception sources reach the reporter. AppDomain and task-scheduler exceptions
            // go straight to its handlers, while dispatcher exceptions pass through
            // App_DispatcherUnhandledException first so one kind can be swallowed.
            AppDomain.CurrentDomain.UnhandledException += CrashReporter.AppDomainUnhandledExceptionHandler;
            Application.Current.DispatcherUnhandledException += App_DispatcherUnhandledException;
            TaskScheduler.UnobservedTaskException += CrashReporter.TaskSchedulerUnobservedTaskExceptionHandler;

            CrashReporter.exceptionHandled += OnBugSplatEvent;
        }
        
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            // A COMException carrying this exact error code is marked handled, so the application
            // keeps running and no report is made. Any other exception goes on to the reporter's
            // dispatcher handler.
            var com = e.Exception as COMException;
            if (com != null && com.ErrorCode == unchecked((int) 0x800401D0))
            {
                e.Handled = true;
                return;
            }
            CrashReporter.DispatcherUnhandledExceptionHandler(sender, e);
        }

        public void OnBugSplatEvent(Exception ex)
        {
            // mAppConfig is read with ?. because this can fire before InitAppConfig has assigned
            // it, since the crash handlers are attached first.
            var languageService = GetLanguageService();
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                OkMessageDialog2.FailedShowMessage(
                    String.Format(languageService.GetString("CrashReporter_Message"), mAppConfig?.Name),
                    mAppConfig?.Name);
            });

            // Reports the innermost exception. For example, a TargetInvocationException wrapping
            // an IOException is reported as the IOException, and the report description is that
            // exception's TargetSite method name.
            var e = ex.GetBaseException();
            if (e != null)
            {
                ex = e;
            }

            CrashReporter.UserDescription = ex.TargetSite.Name;

            var user = GetRegisterService();

            var email = user.GetName();
            // An empty or missing register name is sent as the literal text NULL.
            if (string.IsNullOrEmpty(email))
            {
                email = "NULL";
            }
            CrashReporter.Email = email;

            // Queries WMI for processors and puts only the first processor's Name into the log
            // line. The line also carries trial status, OS bitness, installed UI culture and CLR
            // version, and the exception itself is passed to the logger.
            using (var processorSearcher = new ManagementObjectSearcher("select * from Win32_Processor"))
            using (var processors = processorSearcher.Get())
            {
                LoggerService.WriteLog(string.Format("[{0}] Trial : {1}, CPU : {2}, 64-bit OS : {3}, Language : {4}, CLR : {5}, iTunes version{6}", 
                    Assembly.GetEntryAssembly().GetName().Version, user.RegisterResult == RegisterResult.Trial, processors.Cast<ManagementObject>().Select(processor => processor.GetPropertyValue("Name")).FirstOrDefault(),
                    System.Environment.Is64BitOperatingSystem, CultureInfo.InstalledUICulture.Name, Environment.Version,
                    Helper.iTunesHelper.GetiTunesVersion()), ex);
            }

            //附加檔案
            List<string> additionalFiles = new List<string>();
            String linkerFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Linker");
            if (Directory.Exists(linkerFolder))
            {
                String[] logFiles = Directory.GetFiles(linkerFolder);
                for (int i = 0; i < logFiles.Length; i++)
                {
                    String filepath = logFiles[i];

                    FileInfo logfile = new FileInfo(filepath);
                    // Only files written in the last five minutes are attached: a file last
                    // written 3 minutes ago is included, one written 6 minutes ago is not.
                    // GetFiles lists the top level of the folder only.
                    if ((DateTime.Now - logfile.LastWriteTime) < new TimeSpan(0, 5, 0))
                    {
                        additionalFiles.Add(filepath);
                    }
                }
            }
            CrashReporter.AdditionalFiles = additionalFiles;
        }

        public ITunesService GetTunesService()
        {
            // Double-checked locking. The outer null test skips the lock once the service exists,
            // and the inner test stops a thread that waited on the lock from creating a second
            // instance. The other four getters follow the same pattern with their own lock.
            if (mTunesService == null)
            {
                lock (TunesLock)
                {
                    if (mTunesService == null)
                        mTunesService = new TunesService();
                }
            }
            return mTunesService;
        }

        public IRegisterService GetRegisterService()
        {
            if (mRegisterService == null)
            {
                lock (RegisterLock)
                {
                    if (mRegisterService == null)
                        mRegisterService = new RegisterService();
                }
            }
            return mRegisterService;
        }

        public IWebLogService GetWebLogService()
        {
            if (mWebLogService == null)
            {
                lock (WebLogLock)
                {
                    if (mWebLogService == null)
                        mWebLogService = new WebLogService();
                }
            }
            return mWebLogService;
        }

        public ILinkerService GetLinkerService()
        {
            if (mLinkerService == null)
            {
                lock (LinkerLock)
                {
                    if (mLinkerService == null)
                        mLinkerService = new LinkerService();
                }
            }
            return mLinkerService;
        }

        public ILanguageService GetLanguageService()
        {
            if (mLanguageService == null)
            {
                lock (LanguageLock)
                {
                    if (mLanguageService == null)
                        mLanguageService = new LanguageService();
                }
            }
            return mLanguageService;
        }

        /// <summary>
        /// Creates every lock before any instance can reach the getters, so lock never receives
        /// null.
        /// </summary>
        static AppService()
        {
            LanguageLock = new object();
            LinkerLock = new object();
            WebLogLock = new object();
            RegisterLock = new object();
            TunesLock = new object();
        }

        private string mConfigPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AppConfig.ini");
        /// <summary>
        /// Keeps a trailing separator and is passed to the language service's Init as its first
        /// argument.
        /// </summary>
        private string mLanguagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Language\\");

        public AppService()
        {

        }

        /// <summary>
        /// Virtual so derived classes can add their own cleanup; the base only calls Messenger's
        /// static Reset.
        /// </summary>
        public virtual void Dispose()
        {
            Messenger.Messenger.Reset();
        }
    }
}
