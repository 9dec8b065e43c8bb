// A short caller of the two libraries: messages, links, the iTunes install and a registration.
// Arguments: site language name code.
using System;
using System.Threading;
using AppService;
using Messenger;

class Program
{
    static void Main(string[] args)
    {
        // Reads args by index without checks, so fewer than four arguments end in
        // IndexOutOfRangeException before anything is printed.
        string site = args[0], language = args[1], name = args[2], code = args[3];

        // Listens on the token typeof(LoggerMessage), the token the tests show WriteLog and the
        // dispatcher use for log messages, so the cast holds for what they send.
        Messenger.Messenger.Default.Register<MessageBase>(typeof(Program), typeof(LoggerMessage), m => Console.WriteLine("log: " + ((LoggerMessage)m).Message));
        LoggerService.WriteLog("example started");
        using (var dispatcher = new MessageDispatcher(Messenger.Messenger.Default))
        {
            dispatcher.DispatchMessageDelegate(new LoggerMessage("dispatched through DeviceService's MessageDispatcher"));
        }

        using (var app = new AppService.AppService())
        {
            var linker = app.GetLinkerService();
            Console.WriteLine("purchase link: " + linker.GetLinkString(site, language, LinkType.Purchase));
            Console.WriteLine("home address: " + linker.GetShowHomeAddress(site, language));

            var tunes = app.GetTunesService();
            var ended = new ManualResetEventSlim();
            tunes.iTunesInstallProgressingEvent += (s, e) => Console.WriteLine($"iTunes install {e.Progress:P0} {e.Message}");
            // Completion and failure both set the event, and Wait gives up after 60 seconds. The
            // lines below run either way and print whatever State has reached.
            tunes.iTunesInstallCompletedEvent += (s, e) => ended.Set();
            tunes.iTunesInstallFailedEvent += (s, e) => { Console.WriteLine("iTunes install failed: " + e); ended.Set(); };
            Console.WriteLine("ready for connection: " + tunes.IsReadyForConnection());
            tunes.Start();
            ended.Wait(60000);
            Console.WriteLine("iTunes install state: " + tunes.State + ", ready for connection: " + tunes.IsReadyForConnection());

            var register = app.GetRegisterService();
            register.RegistrationFailed += (s, e) => Console.WriteLine("registration refused for " + name);
            // The concatenation runs left to right, so Register is called before RegisterResult is
            // read. The printed licence therefore reflects this attempt, and a refusal has already
            // raised RegistrationFailed.
            Console.WriteLine("registered: " + register.Register(name, code) + ", licence: " + register.RegisterResult);
        }
    }
}
