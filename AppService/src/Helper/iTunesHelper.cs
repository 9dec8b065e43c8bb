/*
 * Inspects the local iTunes setup on Windows. Registry and file checks give its presence and
 * version, and Windows service queries give the state of the Apple mobile device service.
 * IsNeedInstall combines these into one install decision and stops at the first check that
 * decides: OS support, iTunes version, service existence, service state, then an attempt to start
 * the service. Versions come from the version data of files under Program Files, and
 * iTunesThreshold is the minimum shared by GetiTunesState and IsNeedInstall.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.ServiceProcess;

namespace AppService.Helper
{
    public class iTunesHelper
    {
        /// <summary>
        /// Minimum acceptable version as a dotted string; it is parsed with new Version, so it must
        /// keep the major.minor.build.revision form.
        /// </summary>
        public static readonly string iTunesThreshold = "12.13.4.2";
        
        /// <summary>
        /// 获取iTunes安装状态
        /// </summary>
        public static ENUM_ITUNES_STATUS GetiTunesState()
        {
            string iTunesComponentPath = string.Empty;
            // Only the presence of the InstallDir value is tested here; an absent key or value
            // gives NONE before any path is read.
            if (!RegistryHelper.IsRegistryExist(Registry.LocalMachine, @"SOFTWARE\Apple Computer, Inc.\iTunes", "InstallDir"))
            {
                //检查苹果注册表 iTunes是否安装
                return ENUM_ITUNES_STATUS.NONE;
            }           
            // The path comes from another value of the same key, read with an empty name, and it
            // must name an existing file before a version can be checked.
            iTunesComponentPath = RegistryHelper.GetRegistryData(Registry.LocalMachine, @"SOFTWARE\Apple Computer, Inc.\iTunes", "");
            if (!File.Exists(iTunesComponentPath))
            {
                return ENUM_ITUNES_STATUS.FILE_NOT_EXIST;//检测失败
            }
            var fvi = FileVersionInfo.GetVersionInfo(iTunesComponentPath);//获取文件版本
            Version productVersion;
            if (fvi != null && (Version.TryParse(fvi.ProductVersion, out productVersion)
                ? productVersion < new Version(iTunesThreshold)
                : fvi.ProductVersion.CompareTo(iTunesThreshold) < 0))
            {
                return ENUM_ITUNES_STATUS.LOW;//iTunes版本低于阈值
            }
            return ENUM_ITUNES_STATUS.NORMAL;//iTunes正常安装
        }

        /// <summary>
        /// 校验当前连接的手机是否是新机型
        /// </summary>
        /// <returns></returns>
        public static bool isNewDeviceITunes(bool isStore)
        {
            Version iTunesVersion = null;
            if (isStore)
            {
                iTunesVersion = GetStoreiTunesVersion();
            }
            else
            {
                iTunesVersion = GetiTunesVersion();
            }
            
            LoggerService.WriteLog("iTunesVersion" + iTunesVersion);

            //验证iTunes版本安装正常
            if (iTunesVersion != null)
            {
                if (iTunesVersion >= new Version(988, 200, 77, 1))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 尝试获取iTunes安装路径
        /// </summary>
        /// <returns></returns>
        public static bool IsITunesExist(out string iTunesComponentPath)
        {
            iTunesComponentPath = string.Empty;
            string programFiles = "";
            // On a 64-bit OS the PROGRAMFILES(X86) folder is searched, so only the 32-bit install
            // location is checked there.
            if (Environment.Is64BitOperatingSystem)
            {
                programFiles = Environment.GetEnvironmentVariable("PROGRAMFILES(X86)");
            }
            else
            {
                programFiles = Environment.GetEnvironmentVariable("PROGRAMFILES");
            }
            // The out path is set even when the file is absent, so callers must rely on the return
            // value to know whether it is valid.
            iTunesComponentPath = programFiles + "\\Apple Software Update" + @"\iTunesMobileDevice.dll";
            return File.Exists(iTunesComponentPath);
        }

        /// <summary>
        /// 尝试获取iTunes Store安装路径
        /// </summary>
        /// <returns></returns>
        public static bool IsStoreITunesExist(out string iTunesComponentPath)
        {
            iTunesComponentPath = string.Empty;
            // A 64-bit OS gives the 64-bit Program Files folder in ProgramW6432; a 32-bit OS has
            // only PROGRAMFILES.
            string programFiles = Environment.GetEnvironmentVariable("ProgramW6432");
            if (Environment.Is64BitOperatingSystem)
            {
                iTunesComponentPath = programFiles + @"\Bonjour\mDNSResponder.exe";
            }
            else
            {
                iTunesComponentPath = Environment.GetEnvironmentVariable("PROGRAMFILES") + @"\Bonjour\mDNSResponder.exe";
            }
            if (!File.Exists(iTunesComponentPath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取iTunes版本
        /// </summary>
        /// <returns></returns>
        public static Version GetiTunesVersion()
        {
            LoggerService.WriteLog("开始获取iTunes版本");
            string path = string.Empty;           
            if (IsITunesExist(out path))
            {
                LoggerService.WriteLog("获取iTunes版本file" +path);
                // The version is built from the four numeric file version parts, unlike
                // GetiTunesState, which reads the ProductVersion string of the path stored in the
                // registry.
                var fvi = FileVersionInfo.GetVersionInfo(path);
                return new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
            }
            return null;            
        }

        /// <summary>
        /// 获取StoreiTunes版本
        /// </summary>
        /// <returns></returns>
        public static Version GetStoreiTunesVersion() {
            LoggerService.WriteLog("开始获取iTunes版本");
            string path = string.Empty;
            if (IsStoreITunesExist(out path))
            {
                LoggerService.WriteLog("获取iTunes版本file"+path);
                var fvi = FileVersionInfo.GetVersionInfo(path);
                return new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart);
            }
            return null;
        }

        /// <summary>
        /// 获取iTunes路径
        /// </summary>
        /// <returns></returns>
        public static string GetiTunesPath()
        {
            string iTunesPath = string.Empty;
            if (IsITunesExist(out iTunesPath))
            {
                return iTunesPath;
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取服务是否存在
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <returns></returns>
        public static bool IsServiceExisted(string serviceName)
        {
            // Every installed service is fetched and compared by exact, case-sensitive
            // ServiceName; display names do not match.
            ServiceController[] services = ServiceController.GetServices();
            try
            {
                for (int i = 0; i < services.Length; i++)
                {                
                    if (services[i].ServiceName == serviceName)
                    {               
                        return true;
                    }
                }
            }
            finally
            {
                // The finally block disposes each fetched controller, including when a match
                // returns early from the loop.
                foreach (ServiceController service in services)
                    service.Dispose();
            }
            return false;
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="serviceName">服务名称</param>
        /// <returns>-1则服务不存在0则成功 -2失败 -3未知异常</returns>
        public static int StartService(string serviceName)
        {
            int ret = -1;
            if (!IsServiceExisted(serviceName)) return ret;//如果服务不存在            
            // From here on, 0 means either the service was already running or Start was called.
            // Start does not wait, so the service may still be starting when this method returns.
            ret = 0;//默认服务启动成功
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                    if (ServiceControllerStatus.Running != service.Status)
                    {
                        if (ServiceControllerStatus.Stopped == service.Status)
                        {
                            service.Start();//启动已停止的服务
                        }
                        else if (ServiceControllerStatus.Paused == service.Status)
                        {
                            service.Start();//启动已暂停的服务
                        }
                        else
                        {
                            // Any other status, such as a pending start, stop, pause or continue,
                            // is reported as -2 and no action is taken.
                            ret = -2;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from opening the controller, reading Status or calling Start
                // becomes -3 and is neither logged nor rethrown.
                ret = -3;
            }

            return ret;
        }

        /// <summary>
        /// 获取服务状态
        /// </summary>
        /// <param name="name">服务名称</param>
        /// <returns></returns>
        public static ServiceControllerStatus GetServiceState(string name)
        {
            using (ServiceController service = new ServiceController(name))
            {
                // Status throws for a name with no installed service, so IsNeedInstall checks that
                // the service exists before calling this.
                return service.Status;
            }
        }

        /// <summary>
        /// true:支持各版本最大系统的iTunes安装
        /// false:获得的系统版本比较低，系统正常启动需要Vista平台或者Windows 7 或者Windows 8 或者Windows 8.1
        /// </summary>
        /// <returns></returns>
        public static bool ISSupportOSVersion()
        {
            OperatingSystem os = Environment.OSVersion;

            // NT version 6.0 is Windows Vista, so XP at 5.1 returns false, as does any non-NT
            // platform.
            if (os.Platform != PlatformID.Win32NT || os.Version < new Version("6.0.0.0"))
            {
                //不属于Win32NT系统或者 系统版本低于Vista系统
                return false;
            }
            //属于Win32NT系统，不低于Vista平台，可以支持
            return true;
        }

        /// <summary>
        /// 判断iTunes是否需要安装
        /// </summary>
        /// <returns></returns>
        public static bool IsNeedInstall()
        {
            if (!ISSupportOSVersion())
            {
                return false;
            }//不支持当前系统
            var iTunesVersion = GetiTunesVersion();//iTunes版本
            if (iTunesVersion == null)
            {
                return true;
            }
            //如果iTunes版本太低
            var minVersion = new Version(iTunesThreshold);
            if (iTunesVersion < minVersion)
            {
                return true;
            }


            // The expected main service name depends on OS bitness, with spaces on 64-bit and
            // without spaces on 32-bit.
            var serviceName = string.Empty;           
            //根据系统位数确定主服务
            if (Environment.Is64BitOperatingSystem){              
                serviceName = "Apple Mobile Device Service";   
            }
            else
            {
                serviceName = "AppleMobileDeviceService";
            }
            //检查主服务是否存在
            if (!IsServiceExisted(serviceName))
            {
                return true;
            }
            //检查主服务是否启动
            if (GetServiceState(serviceName) == ServiceControllerStatus.Running)
            {            
                return false;
            }
            // Any nonzero result, -2 for a pending state or -3 for an exception, asks for an
            // install. A result of 0 means Start was issued and no install is needed.
            if (StartService(serviceName) != 0)
            {
                return true;
            }
            

            return false;
        }
    }
}
