/*
 * Sends usage log entries and analytics reports through a native weblog wrapper. WebLogInfo
 * collects an operation code and the product, site and version ids from the app config. AddUserLog
 * only queues an entry under a lock; a long-running task started in the constructor takes entries
 * off the queue one at a time and sends them, polling every 200 ms while the queue is empty. The
 * loop runs until Dispose cancels the token. SendGAReport does not use the queue: it calls the
 * wrapper on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using DllWrapper.Weblog;

namespace AppService
{
    public class WebLogInfo
    {
        public int OP_ID { get; set; }
        public int Product_ID { get; set; }
        public int Language_ID { get; set; }
        public int Site_ID { get; set; }
        public int Activity_ID { get; set; }
        public int Version_ID { get; set; }
        public string Version { get; set; }
        public string Reg_Email { get; set; }
        public string Param { get; set; }

        /// <summary>
        /// Language_ID is never set here, so it stays 0 unless the caller assigns it before
        /// queuing.
        /// </summary>
        public WebLogInfo(UserOperation op, string email, AppService appService)
        {
            OP_ID = (int)op;
            Product_ID = Convert.ToInt32(appService.AppConfig.ProductID);
            Site_ID = Convert.ToInt32(appService.AppConfig.SiteID);
            Activity_ID = 0;
            Version_ID = Convert.ToInt32(appService.AppConfig.VersionID);
            Version = appService.AppConfig.Version;
            Reg_Email = email;
            Param = string.Empty;
        }
    }

    public class WebLogService : IDisposable, IWebLogService
    {
        public WebLogService()
        {
            _webLog = new WeblogWrapper();
            // Field initializers run before this body, so the queue and token source already exist
            // when the sender task starts.
            Task.Factory.StartNew(() => SendQueuedUserLogs(_cts.Token), TaskCreationOptions.LongRunning);
        }

        public WeblogWrapper WebLog
        {
            get { return _webLog; }
        }

        public string UserGUID
        {
            // Each read asks the wrapper again; the value is not cached.
            get { return _webLog.GetUserGuid(); }
        }

        /// <summary>
        /// Only queues the entry and returns at once; the sender started in the constructor sends
        /// it through AddUserLogWithResult, so no result is reported.
        /// </summary>
        public void AddUserLog(WebLogInfo logInfo)
        {
            lock (_queueUserLog)
            {
                _queueUserLog.Enqueue(logInfo);
            }
        }

        /// <summary>
        /// Sends on the calling thread and passes the wrapper's result through; entries sent from
        /// the queue have this result discarded.
        /// </summary>
        public int AddUserLogWithResult(WebLogInfo logInfo)
        {
            return _webLog.AddUserLog(logInfo.OP_ID,
                0,
                string.Empty,
                logInfo.Product_ID,
                logInfo.Language_ID,
                logInfo.Site_ID,
                logInfo.Version,
                logInfo.Reg_Email,
                logInfo.Activity_ID,
                logInfo.Version_ID);
        }

        /// <summary>
        /// Only cancels the token source, which stops the sender; the native wrapper and any entries
        /// still queued are left as they are.
        /// </summary>
        public void Dispose()
        {
            _cts.Cancel();
        }

        public void SendGAReport(string op_id, string product_name, string product_version, string category, string action, string result_lable, string dimension)
        {
            int retry = 0;

            // Makes at most three calls and treats any nonzero result as a failure; three failures
            // end the loop silently, while a 0 on the first call stops after one.
            while (retry < 3)
            {
                var err = _webLog.GAReport(op_id, product_name, product_version, category, action, result_lable, dimension);
                if (err == 0)
                    break;

                retry++;
            }
        }

        private void SendQueuedUserLogs(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                WebLogInfo logInfo = null;
                // The lock covers only the dequeue, so callers of AddUserLog are not blocked while
                // an entry is being sent.
                lock (_queueUserLog)
                {
                    if (_queueUserLog.Count > 0)
                        logInfo = _queueUserLog.Dequeue();
                }

                if (logInfo != null)
                    AddUserLogWithResult(logInfo);
                else
                    token.WaitHandle.WaitOne(200);
            }
        }

        private WeblogWrapper _webLog;

        /// <summary>
        /// Shared by callers and the sender task; every access locks on the queue itself.
        /// </summary>
        private Queue<WebLogInfo> _queueUserLog = new Queue<WebLogInfo>();
        private CancellationTokenSource _cts = new CancellationTokenSource();
    }
}
