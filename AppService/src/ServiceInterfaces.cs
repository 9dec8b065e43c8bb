/*
 * Declares the contracts for the application's services: language selection and string lookup,
 * licence registration and device IDs, iTunes download and installation, web logging, and building
 * site links. The iTunes contract pairs State and Error properties with an event for each phase of
 * the install, plus Start and Retry methods.
 */
using DllWrapper.CheckiTunesStore;
using DllWrapper.Register;
using DllWrapper.Weblog;
using System;
using System.Collections.Generic;

namespace AppService
{
    public interface ILanguageService
    {
        LanguageCulture CurrentCulture { get; }
        List<LanguageCulture> Cultures { get; }
        void Init(string languageFolder, string regPath);
        void ChangeLanguage(LanguageCulture language);
        string GetString(string name);
        event EventHandler LanguageChanged;
    }

    /// <summary>
    /// Extends IDisposable, so callers are expected to dispose implementations. Registration
    /// outcomes are reported through the check, unregister and failure events as well as through
    /// the return values.
    /// </summary>
    public interface IRegisterService : IDisposable
    {
        RegisterResult RegisterResult { get; }

        bool IsRegisted();
        void Check(bool checkNetwork);
        event CheckRegisterValidEventHandler CheckRegisterEvent;
        event EventHandler UnregisterEvent;
        event EventHandler RegistrationFailed;
        bool Register(string name, string code);
        string GetName();
        string GetCode();
        int GetUsedDeviceCount();
        string GetDeviceID();
        bool AddDeviceID(string deviceID);
        bool ExistDeviceID(string deviceID);
        LicenceInfo GetLicenceInfo();
		void Unregister();
    }

    /// <summary>
    /// Error_None is pinned to 0, so an unset iTunesError equals it; Error_Download and
    /// Error_Install follow as 1 and 2.
    /// </summary>
    public enum iTunesError
    {
        Error_None = 0,
        Error_Download,
        Error_Install
    }
    
    public delegate void iTunesInstallProgressingEventHandler(object sender, InstallProgressingEventArgs args);
    public delegate void iTunesInstallStartEventHandler(object sender, EventArgs args);
    public delegate void iTunesInstallCompletedEventHandler(object sender, EventArgs args);
    /// <summary>
    /// Unlike the other install handlers, the failure handler receives the error value itself
    /// instead of an EventArgs.
    /// </summary>
    public delegate void iTunesInstallFailedEventHandler(object sender, iTunesError args);

    public enum iTunesInstallState
    {
        Start,
        Downloading,
        Installing,
        Completed,
        Error
    }

    public interface ITunesService : IDisposable 
    {
        /// <summary>
        /// The path parameter defaults to an empty string when the caller omits it.
        /// </summary>
        void Start(string path = "");
        void Retry();
        iTunesError Error { get; }
        iTunesInstallState State { get; }
        TunesEnvResult IsReadyForConnection();
        TunesEnvResult TunesEnv { get; }
        string iTunesDownloadPath { get; }
        event iTunesInstallStartEventHandler iTunesInstallStartEvent;
        event iTunesInstallProgressingEventHandler iTunesInstallProgressingEvent;
        event iTunesInstallCompletedEventHandler iTunesInstallCompletedEvent;
        event iTunesInstallFailedEventHandler iTunesInstallFailedEvent;
        event EventHandler ReadyForConnectionEvent;
        event EventHandler RetryEvent;
    }

    public interface IWebLogService : IDisposable
    {
        void AddUserLog(WebLogInfo logInfo);
        /// <summary>
        /// Same input as AddUserLog, but returns an int result to the caller.
        /// </summary>
        int AddUserLogWithResult(WebLogInfo logInfo);
        string UserGUID { get; }
        WeblogWrapper WebLog { get; }
        void SendGAReport(string op_id, string product_name, string product_version, string category, string action, string result_lable, string dimension);
    }

    public interface ILinkerService
    {
        /// <summary>
        /// Combines a site, a language name and a LinkType into one link string.
        /// </summary>
        string GetLinkString(string site, string languageName, LinkType linkType);
        string GetShowHomeAddress(string site, string languageName);
    }
}
