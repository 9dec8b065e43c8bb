using System;

namespace AppService
{
    /// <summary>
    /// One step of the iTunes install: the step's message and the overall progress from 0 to 1.
    /// </summary>
    public class InstallProgressingEventArgs : EventArgs
    {
        public string Message { get; set; }

        public double Progress { get; set; }
    }
}
