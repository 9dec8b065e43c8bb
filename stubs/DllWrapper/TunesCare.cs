// Stand-in for the native iTunes download-and-install library: "downloading" writes a generated
// installer file in chunks, and "installing" unpacks that file into a folder, one part per step.
using System;
using System.IO;
using System.Threading;

namespace DllWrapper.TunesCare
{
    public delegate void ProgressCallBack(long downloadBytesSofar, long downloadTotalBytes);

    public delegate void InstallCallBack(int status, string message, int argbColor, int returnCode);

    public enum DwonloadStatus
    {
        Downloading,
        Stopped,
        Downloaded,
        Completed
    }

    public class iTunesRepairWrapper
    {
        private const int Parts = 4;
        private const int PartSize = 4096;
        private static readonly iTunesRepairWrapper instance = new iTunesRepairWrapper();
        private readonly ManualResetEvent resumed = new ManualResetEvent(true);
        private DwonloadStatus state = DwonloadStatus.Stopped;

        public event ProgressCallBack DownloadProgressChangedEvent;

        public event InstallCallBack InstallProgressChangedEvent;

        /// <summary>
        /// Set once an install has finished in this process.
        /// </summary>
        internal static bool Installed { get; private set; }

        public static iTunesRepairWrapper Instance()
        {
            return instance;
        }

        public DwonloadStatus GetDownloadState()
        {
            return state;
        }

        /// <summary>
        /// Writes the installer at path, one part per chunk, and reports the bytes written so far.
        /// </summary>
        public int DownloadItunes(string path)
        {
            state = DwonloadStatus.Downloading;
            try
            {
                using (var writer = new StreamWriter(path))
                {
                    for (int part = 0; part < Parts; part++)
                    {
                        resumed.WaitOne();
                        writer.WriteLine(new string((char)('a' + part), PartSize - writer.NewLine.Length));
                        writer.Flush();
                        DownloadProgressChangedEvent?.Invoke((part + 1L) * PartSize, (long)Parts * PartSize);
                    }
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                state = DwonloadStatus.Stopped;
                return 1;
            }
            state = DwonloadStatus.Downloaded;
            return 0;
        }

        public void PauseDownloadItunes()
        {
            if (state != DwonloadStatus.Downloading)
                return;
            resumed.Reset();
            state = DwonloadStatus.Stopped;
        }

        public void ResumeDownloadItunes()
        {
            state = DwonloadStatus.Downloading;
            resumed.Set();
        }

        /// <summary>
        /// Unpacks each part of the installer into folder, raising one install step per part.
        /// </summary>
        public int InstallItunes(string file, string folder)
        {
            if (!File.Exists(file))
                return 2;

            Directory.CreateDirectory(folder);
            var parts = File.ReadAllLines(file);
            for (int i = 0; i < parts.Length; i++)
            {
                var name = "part" + i + ".bin";
                File.WriteAllText(Path.Combine(folder, name), parts[i]);
                InstallProgressChangedEvent?.Invoke(i, name, unchecked((int)0xFF00FF00), 0);
            }
            Installed = true;
            state = DwonloadStatus.Completed;
            return 0;
        }
    }
}
