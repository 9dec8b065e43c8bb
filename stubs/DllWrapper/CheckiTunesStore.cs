// Stand-in for the native iTunes environment check: the environment counts as ready once the
// TunesCare stand-in has installed in this process.
using DllWrapper.TunesCare;

namespace DllWrapper.CheckiTunesStore
{
    public delegate void CheckiTunrsFitEventHandler(object sender, bool result);

    public enum TunesEnvResult
    {
        NotReady,
        NeedRebootedAndReStartiTunes,
        Ready
    }

    public class iTunesEnvFitWrapper
    {
        private static readonly iTunesEnvFitWrapper instance = new iTunesEnvFitWrapper();

        public event CheckiTunrsFitEventHandler CheckiTunrsFitEvent;

        public static iTunesEnvFitWrapper Instance()
        {
            return instance;
        }

        public TunesEnvResult CheckiTunesEnv()
        {
            var ready = iTunesRepairWrapper.Installed;
            CheckiTunrsFitEvent?.Invoke(this, ready);
            return ready ? TunesEnvResult.Ready : TunesEnvResult.NotReady;
        }

        public bool NeedFitiTunesEnv()
        {
            return !iTunesRepairWrapper.Installed;
        }
    }
}
