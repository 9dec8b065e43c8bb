/*
 * Builds a text record of the calling location, thread, message and any exception, then hands it
 * to the messenger as a LoggerMessage rather than writing it out itself.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Messenger;

namespace AppService
{
    public class LoggerService
    {
        /// <summary>
        /// 输出日志
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="ex"></param>
        public static void WriteLog(string msg, Exception ex = null)
        {
            StringBuilder stringBuilder;

            LoggerMessage logMessage;
            // Skipping one frame makes frame 0 the caller of WriteLog. File name and line come
            // from debug symbols, so they are empty and 0 when no symbols are loaded.
            var st = new StackTrace(1, true);
            stringBuilder = new StringBuilder();
            stringBuilder.Append($"FileName:{Path.GetFileName(st.GetFrame(0).GetFileName())}\r\n");
            stringBuilder.Append($"LineNumber:{st.GetFrame(0).GetFileLineNumber()}\r\n");
            stringBuilder.Append($"MethodName:{st.GetFrame(0).GetMethod()}\r\n");
            stringBuilder.Append(string.Format("ThreadId:{0}\r\n", Thread.CurrentThread.ManagedThreadId.ToString()));
            stringBuilder.Append(string.Format("\r\n"));
            stringBuilder.Append(string.Format("[LogMessage]:{0}\r\n", msg));
            stringBuilder.Append(string.Format("\r\n-------------------------------------------------------------------"));
            // Exception text comes after the separator line, with the inner exception first, so a
            // call without an exception ends at the separator.
            if (ex != null)
            {
                if (ex.InnerException != null)
                    stringBuilder.Append(string.Format("[ex.InnerException]:{0}\r\n", ex.InnerException));
                stringBuilder.Append(string.Format("[LogMessage]:{0}\r\n", ex));
            }
            logMessage = new LoggerMessage(stringBuilder.ToString());
            // The message's runtime type is passed as the second argument to Send.
            Messenger.Messenger.Default.Send<MessageBase>(logMessage, logMessage.GetType());
        }
    }
}
