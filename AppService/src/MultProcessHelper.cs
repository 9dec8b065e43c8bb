/*
 * Finds another running copy of this program by process name and restores its window to the front,
 * or kills every process with a given name, using two Win32 window calls.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace AppService
{
    public static class MultProcessHelper
    {
        private const int WINDOW_RESTORE = 1;

        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Returns the first process that shares this process's name but has a different Id, or
        /// null when this is the only one.
        /// </summary>
        public static Process RunningInstance()
        {
            Process currentProcess = Process.GetCurrentProcess();
            var processCollection = Process.GetProcessesByName(currentProcess.ProcessName);
            for (int i = 0; i < processCollection.Length; i++)
            {
                if (processCollection[i].Id != currentProcess.Id)
                    return processCollection[i];
            }
            return null;
        }

        public static void KillProcess(string name)
        {
            var processCollection = Process.GetProcessesByName(name);
            for (int i = 0; i < processCollection.Length; i++)
            {
                // Kill is called on each match in turn; an exception from any one call stops the
                // loop.
                processCollection[i].Kill();
            }
        }

        public static bool HandleRunningInstance(Process instance)
        {
            bool show = false;
            if (instance != null)
            {
                // Restores the window with command 1 and then asks for it to be foreground. The
                // method returns the second call's result, or false for a null instance.
                show = ShowWindowAsync(instance.MainWindowHandle, WINDOW_RESTORE);
                show = SetForegroundWindow(instance.MainWindowHandle);
            }
            return show;
        }

    }
}
