/*
 * Checks the web log service by reading the weblog.log file under the roaming application data
 * folder. A GA report becomes exactly one tab-separated record that ends with the given values. A
 * user log entry gets fixed fields from the app config. UserGUID is a valid GUID, and two separate
 * services return the same value.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using DllWrapper.Weblog;
using Xunit;

public class WebLogServiceTests
{
    private static readonly string log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Weblog", "weblog.log");

    [Fact]
    public void SendGAReport_leaves_one_record_with_the_values_given()
    {
        // A unique operation name picks out this run's record from lines that earlier runs left in
        // the same log.
        var operation = Guid.NewGuid().ToString("N");

        new AppService.AppService().GetWebLogService().SendGAReport(operation, "Product", "1.2.3", "Install", "Click", "Done", "Win10");

        var record = Assert.Single(File.ReadAllLines(log), line => line.Contains(operation));
        Assert.EndsWith(string.Join("\t", operation, "Product", "1.2.3", "Install", "Click", "Done", "Win10"), record);
    }

    [Fact]
    public void AddUserLog_entry_is_sent_with_the_app_config()
    {
        var appService = new AppService.AppService();
        // Initialize needs a WPF Application, so only its config step runs here, on the AppConfig.ini beside these tests, as the test host starts in its own folder.
        var type = typeof(AppService.AppService);
        // Reflection sets the private config path and runs the private InitAppConfig, so the
        // service reads its values without a full Initialize.
        type.GetField("mConfigPath", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(appService, Path.Combine(Path.GetDirectoryName(type.Assembly.Location), "AppConfig.ini"));
        type.GetMethod("InitAppConfig", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(appService, null);
        var email = Guid.NewGuid().ToString("N") + "@example.com";

        appService.GetWebLogService().AddUserLog(new AppService.WebLogInfo((UserOperation)7, email, appService));

        string[] record = null;
        // The record may appear only after AddUserLog returns, so this polls up to 50 times at 100
        // ms, about 5 seconds in all.
        for (var wait = 0; record == null && wait < 50; wait++, Thread.Sleep(100))
            if (File.Exists(log))
                record = File.ReadAllLines(log).Select(line => line.Split('\t')).FirstOrDefault(fields => fields.Contains(email));
        Assert.NotNull(record);
        // The expected version ID is the assembly file's last write date as eight digits: year,
        // month, day.
        var versionID = File.GetLastWriteTime(type.Assembly.Location).ToString("yyyyMMdd");
        // Only these four zero-based fields are compared: the operation number passed as
        // UserOperation, two fixed values and the version ID.
        Assert.Equal(new[] { "7", "1085", "1", versionID }, new[] { record[2], record[5], record[7], record[11] });
    }

    [Fact]
    public void UserGUID_is_the_same_from_two_services()
    {
        var first = new AppService.AppService().GetWebLogService().UserGUID;

        Assert.True(Guid.TryParse(first, out _));
        Assert.Equal(first, new AppService.AppService().GetWebLogService().UserGUID);
    }
}
