/*
 * Runs the service from GetTunesService end to end. It checks readiness, runs an installer with
 * start, progress and completion events, then cleans up the installer and its same-named folder
 * and re-runs the install with Retry. A second test points NetworkPingHost in AppConfig.ini at a
 * host that cannot resolve. It expects Start to report Error_Download before it returns and to
 * leave no installer folder. Each run installs into a fresh GUID-named temp folder, so runs cannot
 * collide.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AppService;
using AppService.Helper;
using DllWrapper.CheckiTunesStore;
using Xunit;

public class TunesServiceTests
{
    private static string NewInstallerPath()
    {
        // The folder is not created here; the failure test relies on that when it checks that
        // nothing is left behind.
        return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "iTunes64Setup.exe");
    }

    [Fact]
    public void Readiness_then_install_then_retry()
    {
        using (var service = new AppService.AppService().GetTunesService())
        {
            int ready = 0, started = 0, retried = 0;
            var progress = new List<double>();
            var ended = new ManualResetEventSlim();
            service.ReadyForConnectionEvent += (s, e) => ready++;
            service.iTunesInstallStartEvent += (s, e) => started++;
            service.iTunesInstallProgressingEvent += (s, e) => progress.Add(e.Progress);
            service.iTunesInstallCompletedEvent += (s, e) => ended.Set();
            service.iTunesInstallFailedEvent += (s, e) => ended.Set();
            service.RetryEvent += (s, e) => retried++;

            // Before any install the environment is not ready, but off Windows no install is needed.
            Assert.Equal(TunesEnvResult.NotReady, service.IsReadyForConnection());
            // Each readiness check raises ReadyForConnectionEvent; the install later raises it
            // once more without another call here, taking the count to 2.
            Assert.Equal(1, ready);

            // The installer goes into a folder that also holds a file of the user's.
            var installer = NewInstallerPath();
            // Creating the folder first and putting a user file in it shows that cleanup removes
            // only the installer and its extracted folder.
            var userFile = Path.Combine(Directory.CreateDirectory(Path.GetDirectoryName(installer)).FullName, "notes.txt");
            File.WriteAllText(userFile, "kept");
            service.Start(installer);
            // Completion and failure set the same signal so that a failure ends the wait early;
            // the State assertion then tells the two apart.
            Assert.True(ended.Wait(30000));
            Assert.Equal(iTunesInstallState.Completed, service.State);
            Assert.Equal(1, started);
            Assert.Equal(2, ready);
            Assert.Contains(0.4, progress);
            Assert.True(progress.Last() > 0.4);
            // Cleanup may finish after the completion event, so this polls for up to 5 seconds
            // until the installer and its extension-less folder are gone.
            Assert.True(SpinWait.SpinUntil(() => !File.Exists(installer) && !Directory.Exists(Path.ChangeExtension(installer, null)), 5000));
            Assert.Equal("kept", File.ReadAllText(userFile));
            // Cleanup leaves the folder itself because of the user file, so the test removes it.
            Directory.Delete(Path.GetDirectoryName(installer), true);
            Assert.Equal(TunesEnvResult.Ready, service.IsReadyForConnection());

            // Resetting the signal makes the second wait see only the install that Retry starts.
            ended.Reset();
            service.Retry();
            Assert.Equal(1, retried);
            Assert.True(ended.Wait(30000));
            Assert.Equal(iTunesInstallState.Completed, service.State);
            Assert.Equal(2, started);
        }
    }

    [Fact]
    public void Start_fails_with_Error_Download_when_the_ping_host_does_not_answer()
    {
        var config = new AppConfigHelper(Path.Combine(Path.GetDirectoryName(typeof(AppHelper).Assembly.Location), "AppConfig.ini"));
        // The service is created after this write so that it reads the unresolvable host.
        config.WriteConfig(new KeyValuePair<string, string>("NetworkPingHost", "nohost.invalid"));
        try
        {
            using (var service = new AppService.AppService().GetTunesService())
            {
                var errors = new List<iTunesError>();
                service.iTunesInstallFailedEvent += (s, e) => errors.Add(e);
                var installer = NewInstallerPath();

                service.Start(installer);

                Assert.Equal(iTunesError.Error_Download, Assert.Single(errors));
                Assert.Equal(iTunesInstallState.Error, service.State);
                Assert.False(Directory.Exists(Path.GetDirectoryName(installer)));
            }
        }
        finally
        {
            // Restoring localhost keeps the shared AppConfig.ini usable by the other tests, even
            // if this one fails.
            config.WriteConfig(new KeyValuePair<string, string>("NetworkPingHost", "localhost"));
        }
    }
}
