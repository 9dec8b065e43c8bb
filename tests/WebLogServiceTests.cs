using System;
using System.IO;
using System.Linq;
using Xunit;

public class WebLogServiceTests
{
    [Fact]
    public void SendGAReport_leaves_one_record_with_the_values_given()
    {
        var operation = Guid.NewGuid().ToString("N");

        new AppService.AppService().GetWebLogService().SendGAReport(operation, "Product", "1.2.3", "Install", "Click", "Done", "Win10");

        var log = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Weblog", "weblog.log");
        var record = Assert.Single(File.ReadAllLines(log), line => line.Contains(operation));
        Assert.EndsWith(string.Join("\t", operation, "Product", "1.2.3", "Install", "Click", "Done", "Win10"), record);
    }

    [Fact]
    public void UserGUID_is_the_same_from_two_services()
    {
        var first = new AppService.AppService().GetWebLogService().UserGUID;

        Assert.True(Guid.TryParse(first, out _));
        Assert.Equal(first, new AppService.AppService().GetWebLogService().UserGUID);
    }
}
