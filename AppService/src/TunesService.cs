/*
 * Drives an iTunes download and install through a native wrapper and reports each phase to the app
 * through events. Start checks the network, then on a background task sets filePath, downloads,
 * installs and ends in InstallCompleted or OnFailed, moving State through Start, Downloading,
 * Installing and then Completed or Error. The wrapper's download and install callbacks are merged
 * into one progress value held in progressMax: 0 to 0.4 for the download, then steps of 0.1. A
 * network loss pauses a running download and reports failure, and Retry resumes it or starts over.
 * IsReadyForConnection and the environment check callback raise ReadyForConnectionEvent when no
 * install or fit is needed.
 */
using AppService.Helper;
using AppService.Helper.Network;
using DllWrapper.CheckiTunesStore;
using DllWrapper.TunesCare;
using System;
using System.IO;
using System.Threading.Tasks;

namespace AppService
{
    public class TunesService : IDisposable, ITunesService
    {
        /// <summary>
        /// Native wrapper from iTunesRepairWrapper.Instance(). Its download and install callbacks
        /// are bound in the constructor and unbound in Dispose.
        /// </summary>
        private iTunesRepairWrapper dll;
        /// <summary>
        /// Installer path for the current run, set by the task in Start. Download, Install,
        /// InstallFolder and the cleanup all read it.
        /// </summary>
        private string filePath = String.Empty;
        /// <summary>
        /// Last install message seen. A repeated message does not start a new install step.
        /// </summary>
        private string lastInstallMessage = String.Empty;
        /// <summary>
        /// Default installer path, used when Start gets no path. Only this path has its whole
        /// folder deleted after the install.
        /// </summary>
        private readonly string tempFilePath = Path.Combine(Path.GetTempPath(), "iTunes", "iTunes64Setup.exe");
        /// <summary>
        /// Base of the reported progress: the download fraction times 0.4, then raised by 0.1 for
        /// each new install step.
        /// </summary>
        private double progressMax;
        /// <summary>
        /// Creep within the current install step. It is reset to 0 on each new step and capped at
        /// 0.1.
        /// </summary>
        private double subProgress;
        /// <summary>
        /// Count of install steps seen. A message starts a new step only while this is at most the
        /// callback's status.
        /// </summary>
        private int counter;
        private bool isInstalled = false;
        /// <summary>
        /// Set by Download or Install when they get a nonzero code. OnFailed does not change it.
        /// </summary>
        private iTunesError err;
        private TunesEnvResult tunesEnv;
        private iTunesInstallState state;

        /// <summary>
        /// 是否iTunes已安装成功（用于Download之后任务中断的情况）
        /// true:成功 false:未知
        /// </summary>
        public bool IsInstalled
        {
            get { return isInstalled; }
            set { isInstalled = value;}
        }

        /// <summary>
        /// 错误类型
        /// </summary>
        public iTunesError Error
        {
            get { return err; }
        }

        public TunesEnvResult TunesEnv
        {
            get { return tunesEnv; }
        }

        public iTunesInstallState State
        {
            get { return state; }
            private set { state = value; }
        }

        public string iTunesDownloadPath
        {
            get { return filePath; }
        }

        /// <summary>
        /// The folder the installer is unpacked into: its path without the extension.
        /// </summary>
        private string InstallFolder
        {
            // Example: C:\Temp\iTunes\iTunes64Setup.exe gives C:\Temp\iTunes\iTunes64Setup.
            get { return Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath)); }
        }

        public event iTunesInstallStartEventHandler iTunesInstallStartEvent;

        public event iTunesInstallProgressingEventHandler iTunesInstallProgressingEvent;

        public event iTunesInstallCompletedEventHandler iTunesInstallCompletedEvent;

        public event iTunesInstallFailedEventHandler iTunesInstallFailedEvent;

        public event EventHandler RetryEvent;

        public event EventHandler ReadyForConnectionEvent;

        public TunesService()
        {
            isInstalled = false;
            dll = iTunesRepairWrapper.Instance();
            // The handlers attached here keep this object reachable from the wrapper and
            // NetworkStatus events until Dispose detaches them.
            NetworkStatus.AvailabilityChanged += new NetworkStatusChangedHandler(NetworkStatus_AvailabilityChanged);
            dll.DownloadProgressChangedEvent += new ProgressCallBack(Dll_ProgressChangedEvent);
            dll.InstallProgressChangedEvent += new InstallCallBack(Dll_ProgressInstallEvent);

            iTunesEnvFitWrapper.Instance().CheckiTunrsFitEvent += new CheckiTunrsFitEventHandler(TunesService_CheckiTunrsFitEvent);
        }

        private void OnStarted()
        {
            // The installer's folder is created if missing before State becomes Start, so it
            // exists before Download runs.
            var folderPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            this.State = iTunesInstallState.Start;
            iTunesInstallStartEvent?.Invoke(this, new EventArgs());
        }

        private void OnProgressing(string message, double progress)
        {
            iTunesInstallProgressingEvent?.Invoke(this, new InstallProgressingEventArgs() { Message = message, Progress = progress });
        }

        private void OnFailed(iTunesError error)
        {
            // State is set before the event is raised, so handlers already see Error.
            this.State = iTunesInstallState.Error;
            iTunesInstallFailedEvent?.Invoke(this, error);
        }

        private void TunesService_CheckiTunrsFitEvent(object sender, bool result)
        {
            if(result)
            {
                ReadyForConnectionEvent?.Invoke(this, new EventArgs());
            }
        }

        private void NetworkStatus_AvailabilityChanged(object sender, NetworkStatusChangedArgs e)
        {
            // Nothing happens while the network is up and the configured NetworkPingHost answers.
            // Otherwise a running download is paused and reported as Error_Download, and an
            // install already under way is left alone.
            if (e.IsAvailable && NetworkStatus.NetworkPing(AppHelper.GetAppConfig("NetworkPingHost")))
                return;

            if (dll.GetDownloadState() == DwonloadStatus.Downloading)
            {
                dll.PauseDownloadItunes();
                OnFailed(iTunesError.Error_Download);
            }
        }

        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public int Download(string path)
        {
            // Downloads to the filePath field set by Start. The wrapper's code is returned with 0
            // meaning success, and any other code records Error_Download.
            var code = dll.DownloadItunes(filePath);
            if (code != 0)
                err = iTunesError.Error_Download;

            return code;
        }

        /// <summary>
        /// 安装
        /// </summary>
        /// <param name="path"></param>
        /// <returns>成功：0</returns>
        public int Install(string path = "")
        {
            var code = -1;

            try
            {
                // Installs from filePath into InstallFolder. A return of 0 means success.
                code = dll.InstallItunes(filePath, InstallFolder);
                if (code == 0)
                {
                    // Set only on success. It stays true unless a caller resets it through
                    // IsInstalled.
                    isInstalled = true;

                    // The Bonjour folder beside the installer is removed after a successful
                    // install. Any failure to delete it is ignored, so the install still counts as
                    // done.
                    var bonjourTemPath = Path.Combine(Path.GetDirectoryName(filePath), "Bonjour");
                    if (Directory.Exists(bonjourTemPath))
                    {
                        try
                        {
                            Directory.Delete(bonjourTemPath, true);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                else
                {
                    err = iTunesError.Error_Install;
                }
            }
            catch (ArgumentException ex)
            {
                // The exception is rethrown with filePath as its message and the original as its
                // inner exception. Other exceptions pass through unchanged, and in Start both
                // reach the faulted continuation.
                throw new ArgumentException(filePath, ex);
            }
            return code;
        }

        /// <summary>
        /// 启动下载和安装
        /// </summary>
        public void Start(string path = "")
        {
            // Both the availability flag and a ping to NetworkPingHost must pass. Otherwise Start
            // fails at once with Error_Download and starts no task.
            if (!NetworkStatus.IsAvailable || !NetworkStatus.NetworkPing(AppHelper.GetAppConfig("NetworkPingHost")))
            {
                OnFailed(iTunesError.Error_Download);
                return;
            }

            // While a download is already under way Start returns quietly, so no second download
            // begins.
            if (dll.GetDownloadState() == DwonloadStatus.Downloading)
                return;

            // The continuation runs only if the task throws. State then tells which phase failed:
            // Installing gives Error_Install, and any earlier state gives Error_Download.
            Task.Factory.StartNew(() => {
                // 设置安装目录
                filePath = String.IsNullOrEmpty(path) ? tempFilePath : path;
                // OnStarted runs only after filePath is set above, because it creates that path's
                // folder.
                OnStarted();
                this.State = iTunesInstallState.Downloading;
                if (Download(filePath) != 0)
                {
                    OnFailed(iTunesError.Error_Download);
                    return;
                }

                // 安装
                this.State = iTunesInstallState.Installing;
                // Install reads filePath, which was set above. A return of 0 leads to
                // InstallCompleted, and anything else to Error_Install.
                if (Install("")== 0)
                {
                    InstallCompleted();
                }
                else
                {
                    OnFailed(iTunesError.Error_Install);
                }
            }).ContinueWith(t => OnFailed(State == iTunesInstallState.Installing ? iTunesError.Error_Install : iTunesError.Error_Download),
                TaskContinuationOptions.OnlyOnFaulted);
        }


        /// <summary>
        /// Dll下载进度
        /// </summary>
        /// <param name="downloadBytesSofar"></param>
        /// <param name="downloadTotalBytes"></param>
        void Dll_ProgressChangedEvent(long downloadBytesSofar, long downloadTotalBytes)
        {
            // iTunes下载：0~40%
            progressMax = 1d * downloadBytesSofar / downloadTotalBytes * 0.4;
            // Example: 30 of 120 MB downloaded gives 0.25 × 0.4 = 0.1. This overwrites
            // progressMax, which the install callback then builds on.
            iTunesInstallProgressingEvent?.Invoke(this, new InstallProgressingEventArgs() { Message = "", Progress = progressMax });
        }

        private void Dll_ProgressInstallEvent(int status, string message, int argbcolor, int returnCode)
        {
            // A new step starts only if the message differs from the last one and counter is at
            // most status. Each step adds 0.1 to progressMax and resets subProgress; after a full
            // download, progressMax goes from 0.4 to 0.5.
            if (counter <= status && lastInstallMessage != message)
            {
                lastInstallMessage = message;
                counter++;
                progressMax += 0.1;
                subProgress = 0;
            }

            // Every callback adds to subProgress at a rate that shrinks as progress rises: 0.0001
            // up to 0.8, 0.000025 up to 0.9, and 0.00002 beyond, never past 0.1. At 0.5 the cap is
            // reached after 1000 callbacks with the same message.
            if (progressMax <= 0.8)
            {
                subProgress = subProgress + 0.0001 <= 0.1 ? subProgress + 0.0001 : 0.1;
            }
            else if (progressMax <= 0.9)
            {
                subProgress = subProgress + 0.000025 <= 0.1 ? subProgress + 0.000025 : 0.1;
            }
            else
            {
                subProgress = subProgress + 0.00002 <= 0.1 ? subProgress + 0.00002 : 0.1;
            }

            // For finite values this reports progressMax plus subProgress. On the first install
            // step that is 0.5 + 0.0001 = 0.5001.
            iTunesInstallProgressingEvent?.Invoke(this,
                    new InstallProgressingEventArgs()
                    { Message = message,
                    Progress = (progressMax <= progressMax + 0.1) ? progressMax + subProgress : progressMax + 0.1
                    });
        }

        /// <summary>
        /// 安装完成
        /// </summary>
        private void InstallCompleted()
        {
            // ReadyForConnectionEvent fires before State becomes Completed, so its handlers still
            // see Installing.
            ReadyForConnectionEvent?.Invoke(this, new EventArgs());
            this.State = iTunesInstallState.Completed;
            iTunesInstallCompletedEvent?.Invoke(this, new EventArgs());

            // The default temp folder is deleted whole. A path given to Start may share its folder
            // with other files, so there only the installer and the folder it was unpacked into
            // are deleted. Failures are ignored so that completion still stands.
            var folderPath = Path.GetDirectoryName(filePath);
            try
            {
                if (filePath != tempFilePath)
                {
                    File.Delete(filePath);
                    folderPath = InstallFolder;
                }
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception)
            {

            }

        }

        public void Dispose()
        {
            // Detaches every handler the constructor attached. Without this, the wrapper and
            // NetworkStatus events keep calling into the disposed service.
            NetworkStatus.AvailabilityChanged -= NetworkStatus_AvailabilityChanged;
            dll.DownloadProgressChangedEvent -= Dll_ProgressChangedEvent;
            dll.InstallProgressChangedEvent -= Dll_ProgressInstallEvent;

            iTunesEnvFitWrapper.Instance().CheckiTunrsFitEvent -= TunesService_CheckiTunrsFitEvent;
        }

        /// <summary>
        /// Acts only when the network is available. A Stopped download is resumed, a Downloaded or
        /// Completed one reruns Start on the default path, and RetryEvent fires in every case; with
        /// no network nothing happens at all.
        /// </summary>
        public void Retry()
        {
            // 如果网络正常，直接继续下载、安装。
            if (NetworkStatus.IsAvailable)
            {
                //Dll 继续下载文件
                if (dll.GetDownloadState() == DwonloadStatus.Stopped)
                {
                    dll.ResumeDownloadItunes();
                }
                else if (dll.GetDownloadState() == DwonloadStatus.Downloaded || dll.GetDownloadState() == DwonloadStatus.Completed)
                {
                    Start();
                }

                if (RetryEvent != null)
                    RetryEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// 检测iTunes运行环境
        /// </summary>
        /// <returns></returns>
        public TunesEnvResult IsReadyForConnection()
        {
            // ReadyForConnectionEvent is raised only for NotReady when iTunesHelper reports no
            // install is needed, or for NeedRebootedAndReStartiTunes when no fit is needed. The
            // result is stored in TunesEnv and returned.
            tunesEnv = iTunesEnvFitWrapper.Instance().CheckiTunesEnv();

            if (tunesEnv == TunesEnvResult.NotReady)
            {
                if (!Helper.iTunesHelper.IsNeedInstall())
                {
                    if (ReadyForConnectionEvent != null)
                        ReadyForConnectionEvent(this, new EventArgs());
                }
            }
            else if(tunesEnv == TunesEnvResult.NeedRebootedAndReStartiTunes)
            {
                if (!iTunesEnvFitWrapper.Instance().NeedFitiTunesEnv())
                {
                    if (ReadyForConnectionEvent != null)
                        ReadyForConnectionEvent(this, new EventArgs());
                }
            }

            return tunesEnv;
        }
    }
}
