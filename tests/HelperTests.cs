/*
 * Exercises AppService's helpers against real files, the registry, the network and the process
 * list. xUnit makes a new instance for each test. The constructor creates a fresh temp folder and
 * Dispose deletes it recursively, so files written in one test never reach another. Tests that
 * change shared state, namely the registry and PROGRAMFILES(X86), use a random key or a
 * try/finally to restore it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using AppService;
using AppService.Helper;
using AppService.Helper.Network;
using Microsoft.Win32;
using Newtonsoft.Json;
using Xunit;

public class HelperTests : IDisposable
{
    private readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public HelperTests()
    {
        Directory.CreateDirectory(folder);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// One type serves the JSON, XML and binary round trips below. It has public get-set properties
    /// and the implicit parameterless constructor, and it is marked Serializable.
    /// </summary>
    [Serializable]
    public class Sample
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    [Fact]
    public void LinkerService_pid_rules_and_site_language_branches()
    {
        var linker = new AppService.AppService().GetLinkerService();
        // GetPid is called through the concrete LinkerService, so this assumes GetLinkerService
        // returns that class.
        var pid = (LinkerService)linker;

        // The site matches in either case ("JP" and "jp"), but the language does not. "pt-BR"
        // gives 1149, while "PT-BR" falls to 1085, the same pid as an unlisted pair such as us/ko.
        Assert.Equal(1149, pid.GetPid("JP", "pt-BR"));
        Assert.Equal(1085, pid.GetPid("JP", "PT-BR"));
        Assert.Equal(1144, pid.GetPid("jp", "ja"));
        Assert.Equal(1087, pid.GetPid("br", "ja"));
        Assert.Equal(1112, pid.GetPid("IT", "en"));
        Assert.Equal(1085, pid.GetPid("us", "ko"));
        // Purchase gives a fixed address without a pid, whereas ThanksForRegister appends ?pid=
        // with the pid for that site and language.
        Assert.Equal("https://product.example/purchase.html", linker.GetLinkString("jp", "ja-JP", LinkType.Purchase));
        Assert.Equal("http://www.vendor.example/registered.html?pid=1141", linker.GetLinkString("jp", "ko-KR", LinkType.ThanksForRegister));
        // Every LinkType value must yield an http or https link for us/en, so a new enum member
        // without a link fails this loop.
        foreach (LinkType linkType in Enum.GetValues(typeof(LinkType)))
            Assert.StartsWith("http", linker.GetLinkString("us", "en", linkType));
        // On jp, Japanese gets the bare site and another language gets /en. On cn the page is
        // plain http with index.html. On us, the culture "de-DE" picks the German site, while "DE"
        // alone gives the default /en/home.
        Assert.Equal("https://jp.product.example", linker.GetShowHomeAddress("JP", "ja-JP"));
        Assert.Equal("https://jp.product.example/en", linker.GetShowHomeAddress("jp", "de"));
        Assert.Equal("http://cn.product.example/index.html", linker.GetShowHomeAddress("cn", "ja"));
        Assert.Equal("https://de.product.example", linker.GetShowHomeAddress("us", "de-DE"));
        Assert.Equal("https://www.product.example/en/home", linker.GetShowHomeAddress("us", "DE"));
    }

    [Fact]
    public void AppConfigHelper_reads_what_it_wrote_and_empty_for_a_missing_key()
    {
        var config = new AppConfigHelper(Path.Combine(folder, "AppConfig.ini"));

        // Writing the same key twice must replace the value. A second helper on the same path
        // reads "8", so the write reached the file and not only this instance.
        config.WriteConfig(new KeyValuePair<string, string>("SiteID", "7"));
        config.WriteConfig(new KeyValuePair<string, string>("SiteID", "8"));

        Assert.Equal("8", new AppConfigHelper(Path.Combine(folder, "AppConfig.ini")).ReadConfig("SiteID"));
        // A missing key reads as "", not null.
        Assert.Equal("", config.ReadConfig("Missing"));
    }

    [Fact]
    public void DiskHelper_sums_a_folder_tree_and_reads_its_drive_free_space()
    {
        Directory.CreateDirectory(Path.Combine(folder, "sub", "deeper"));
        File.WriteAllBytes(Path.Combine(folder, "a.bin"), new byte[100]);
        File.WriteAllBytes(Path.Combine(folder, "sub", "deeper", "b.bin"), new byte[23]);

        // 100 + 23 = 123 bytes, with the second file two folders down, so subfolders are summed
        // too.
        Assert.Equal(123, DiskHelper.GetFolderSize(folder));
        Assert.True(DiskHelper.GetSpecifyDirectoryFreeSpace(folder) > 0);
    }

    [Fact]
    public void FindFileName_numbers_taken_names()
    {
        // With nothing taken, the name comes back unchanged. Once a.txt and a_1.txt exist, the
        // next free number, _2, is put before the extension.
        Assert.Equal(Path.Combine(folder, "a.txt"), Extension.FindFileName(folder, "a.txt", 0));
        File.WriteAllText(Path.Combine(folder, "a.txt"), "");
        File.WriteAllText(Path.Combine(folder, "a_1.txt"), "");

        Assert.Equal(Path.Combine(folder, "a_2.txt"), Extension.FindFileName(folder, "a.txt", 0));
    }

    [Fact]
    public void JsonHelper_round_trip_missing_file_and_bad_bytes()
    {
        var file = Path.Combine(folder, "sample.json");

        JsonHelper<Sample>.ObjectToJson(new Sample { Name = "one", Count = 2 }, file);
        var back = JsonHelper<Sample>.JsonToObject(file);

        Assert.Equal("one", back.Name);
        Assert.Equal(2, back.Count);
        // A missing file throws rather than returning null. Truncated JSON and a list that
        // contains itself both surface as Newtonsoft's JsonException or a subclass of it.
        Assert.Throws<FileNotFoundException>(() => JsonHelper<Sample>.JsonToObject(Path.Combine(folder, "none.json")));
        Assert.ThrowsAny<JsonException>(() => JsonHelper<Sample>.JsonToObject(new MemoryStream(Encoding.UTF8.GetBytes("{\"Name\":"))));
        var loop = new List<object>();
        loop.Add(loop);
        Assert.ThrowsAny<JsonException>(() => JsonHelper<List<object>>.ObjectToJson(loop, Path.Combine(folder, "loop.json")));
    }

    [Fact]
    public void ObjSerializer_round_trips_missing_file_and_bad_bytes()
    {
        var file = Path.Combine(folder, "sample.xml");

        ObjSerializer.SaveXml(file, new Sample { Name = "xml", Count = 3 });
        var xml = (Sample)ObjSerializer.LoadXml(file, typeof(Sample));
        var binary = (Sample)ObjSerializer.Binary2Object(ObjSerializer.Object2Binary(new Sample { Name = "bin", Count = 4 }));

        Assert.Equal("xml", xml.Name);
        Assert.Equal(3, xml.Count);
        Assert.Equal("bin", binary.Name);
        Assert.Equal(4, binary.Count);
        // Unlike JsonHelper, ObjSerializer gives null for a missing file and for unreadable bytes,
        // so its callers must check for null.
        Assert.Null(ObjSerializer.LoadXml(Path.Combine(folder, "none.xml"), typeof(Sample)));
        Assert.Null(ObjSerializer.Binary2Object(new byte[] { 1, 2, 3 }));
    }

    [Fact]
    public void Verify_email_and_registration_code()
    {
        Assert.True(Verify.IsEmail("first.last@mail.example.com"));
        // An address whose host has no dot is refused.
        Assert.False(Verify.IsEmail("user@host"));
        Assert.True(Verify.IsRegistrationCode("AB12-cd34-EF56-gh78"));
        // "---" passes, so no letters or digits are needed between the dashes; three groups are
        // refused.
        Assert.True(Verify.IsRegistrationCode("---"));
        Assert.False(Verify.IsRegistrationCode("AB12-CD34-EF56"));
    }

    [Fact]
    public void RegistryHelper_sets_reads_finds_and_deletes()
    {
        // A random subkey under HKCU keeps this test apart from real settings; DeleteSubKeyTree
        // removes it at the end.
        var root = @"software\apptests" + Guid.NewGuid().ToString("N");

        RegistryHelper.SetRegistryData(Registry.CurrentUser, root + @"\language", "language", "english");

        Assert.Equal("english", RegistryHelper.GetRegistryData(Registry.CurrentUser, root + @"\language", "language"));
        // A missing value reads as "", not null.
        Assert.Equal("", RegistryHelper.GetRegistryData(Registry.CurrentUser, root + @"\language", "missing"));
        // Here the last argument names the subkey created above under root, not a value.
        Assert.True(RegistryHelper.IsRegistryExist(Registry.CurrentUser, root, "language"));
        RegistryHelper.DeleteRegist(Registry.CurrentUser, root, "language");
        Assert.False(RegistryHelper.IsRegistryExist(Registry.CurrentUser, root, "language"));
        // Deleting under a key that does not exist must return without throwing.
        RegistryHelper.DeleteRegist(Registry.CurrentUser, root + @"\missing", "language");
        Registry.CurrentUser.DeleteSubKeyTree(root);
    }

    [Fact]
    public void NetworkPing_answers_for_localhost_and_not_for_an_unresolvable_host()
    {
        // Mono resolves an empty host to this machine, so the failing case names a host that never resolves.
        Assert.True(NetworkStatus.NetworkPing("localhost"));
        Assert.False(NetworkStatus.NetworkPing("nohost.invalid"));
    }

    [Fact]
    public void iTunesHelper_reads_the_dll_version_and_needs_no_install_off_Windows()
    {
        var programFiles = Environment.GetEnvironmentVariable("PROGRAMFILES(X86)");
        var versioned = typeof(JsonConvert).Assembly.Location;
        Directory.CreateDirectory(Path.Combine(folder, "Apple Software Update"));
        File.Copy(versioned, Path.Combine(folder, "Apple Software Update", "iTunesMobileDevice.dll"));
        // The helper finds the dll through this variable, so pointing it at the temp folder lets a
        // copy of Newtonsoft's assembly supply the expected version. The finally restores the
        // variable for the rest of the process.
        Environment.SetEnvironmentVariable("PROGRAMFILES(X86)", folder);
        try
        {
            var expected = FileVersionInfo.GetVersionInfo(versioned);
            Assert.Equal(new Version(expected.FileMajorPart, expected.FileMinorPart, expected.FileBuildPart, expected.FilePrivatePart), iTunesHelper.GetiTunesVersion());
            // Expected false here, as the test name says, when not running on Windows.
            Assert.False(iTunesHelper.IsNeedInstall());
        }
        finally
        {
            Environment.SetEnvironmentVariable("PROGRAMFILES(X86)", programFiles);
        }
    }

    [Fact]
    public void RunningInstance_is_null_when_this_process_is_the_only_one()
    {
        // Null when no other process of this program is running, as is the case under the test
        // runner.
        Assert.Null(MultProcessHelper.RunningInstance());
    }
}
