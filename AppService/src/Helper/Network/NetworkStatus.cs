/*
 * Tracks whether the machine has a usable network connection and tells subscribers only when that
 * state flips. A static cached flag holds the last probed state and is set when the class is first
 * used. The OS network availability and address change notifications both lead to one callback,
 * which probes the adapters again and raises AvailabilityChanged only if the result differs from
 * the cache. The OS notifications are hooked when the first subscriber is added and unhooked when
 * the last one leaves. A separate helper pings a host up to five times, and each framework call
 * goes through a thin internal wrapper method.
 */
using System;
using System.Net.NetworkInformation;

namespace AppService.Helper.Network
{
    /// <summary>
    /// Signature that AvailabilityChanged subscribers must match; e carries the newly probed state.
    /// </summary>
    public delegate void NetworkStatusChangedHandler(object sender, NetworkStatusChangedArgs e);

    public static class NetworkStatus
    {
        /// <summary>
        /// Last probed connectivity. Each new probe is compared with it so subscribers hear only
        /// real transitions, and it is also overwritten whenever IsAvailable is read.
        /// </summary>
        static private bool m_bNetStatus;

        /// <summary>
        /// Combined subscriber list behind the custom event. Null means nobody is subscribed, which
        /// is also the signal to hook or unhook the OS notifications.
        /// </summary>
        static private NetworkStatusChangedHandler m_evStatus;

        static NetworkStatus()
        {
            // Seeds the baseline so the first change callback has a value to compare against.
            m_bNetStatus = IsComputerConnectedToNetwork();
        }

        public static event NetworkStatusChangedHandler AvailabilityChanged
        {
            // Synchronized makes add and remove run under a lock, so the null check and the OS
            // hook-up act as one step when subscribers are added from several threads.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                // Only the first subscriber hooks the OS events; later ones just join the delegate
                // list, so each OS notification reaches the callbacks once.
                if (m_evStatus == null)
                {
                    NetworkChange_AddNetworkAvailabilityChanged(new
                                            NetworkAvailabilityChangedEventHandler(_AvailabilityChangedCallback));

                    NetworkChange_AddNetworkAddressChanged(new 
                                            NetworkAddressChangedEventHandler(_AddressChangedCallback));       
                }            
                
                m_evStatus = (NetworkStatusChangedHandler)Delegate_Combine(m_evStatus, value);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                // Removing a handler that was never added leaves the list unchanged.
                m_evStatus = (NetworkStatusChangedHandler)Delegate_Remove(m_evStatus, value);
                // Once the last subscriber is gone, the OS events are released. The new delegates
                // created here compare equal to the ones added earlier because they wrap the same
                // static methods, so the unhook succeeds.
                if (m_evStatus == null)
                {
                    NetworkChange_RemoveNetworkAvailabilityChanged(new
                                    NetworkAvailabilityChangedEventHandler(_AvailabilityChangedCallback));
                    
                    NetworkChange_RemoveNetworkAddressChanged(new
                                                                      NetworkAddressChangedEventHandler(_AddressChangedCallback));                     
                }             
            }
        }

        public static bool IsAvailable
        {
            get
            {
                // Probes again on every read instead of returning the cache, and stores the
                // result, so a later change callback compares against this read.
                return m_bNetStatus = IsComputerConnectedToNetwork();
            }
        }

        /// <summary>
        /// Counts as connected only when the OS reports the network available and at least one
        /// adapter is up, is not a tunnel or loopback, and has both received and sent IPv4 bytes.
        /// For example, an up adapter with 5000 bytes received but 0 sent does not count.
        /// </summary>
        private static bool IsComputerConnectedToNetwork()
        {
            if (NetworkInterface_GetIsNetworkAvailable())
            {
                NetworkInterface[] adapters = NetworkInterface_GetAllNetworkInterfaces();

                for (int i = 0; i < adapters.Length; i++)
                {
                    NetworkInterface adapter = adapters[i];

                    if ((NetworkInterface_OperationalStatus(adapter) == OperationalStatus.Up) &&
                        (NetworkInterface_NetworkInterfaceType(adapter) != NetworkInterfaceType.Tunnel) &&
                        (NetworkInterface_NetworkInterfaceType(adapter) != NetworkInterfaceType.Loopback))
                    {
                        IPv4InterfaceStatistics interfaceStats = NetworkInterface_GetIPv4Statistics(adapter);
                        //Bytes received
                        long bytesReceived = IPv4InterfaceStatistics_BytesReceived(interfaceStats);
                        //Bytes sent
                        long bytesSent = IPv4InterfaceStatistics_BytesSent(interfaceStats);
                        // The first qualifying adapter ends the scan; needing traffic in both
                        // directions excludes adapters that are up but have never exchanged data.
                        if ((bytesReceived > 0) && (bytesSent > 0)) return true;
                    }
                }
            }
            return false; 
        }

        private static void _AddressChangedCallback(object sender, EventArgs e)
        {
            _StatusChangedCallback(sender);
        }

        private static void _AvailabilityChangedCallback(object sender,
                                                                    NetworkAvailabilityEventArgs e)
        {
            _StatusChangedCallback(sender);
        }

        /// <summary>
        /// Shared by both OS notifications. An address change that leaves connectivity as it was
        /// raises nothing, and the sender passed on is the one from the OS notification.
        /// </summary>
        private static void _StatusChangedCallback(object sender)
        {     
            bool bStatus = IsComputerConnectedToNetwork();
            if (bStatus != m_bNetStatus)
            {
                m_bNetStatus = bStatus;
                if (m_evStatus != null)
                    m_evStatus(sender, new NetworkStatusChangedArgs(m_bNetStatus));
            }
        }

        /// <summary>
        /// Pings the host up to five times and returns true on the first reply whose status is
        /// Success. An exception during a try counts as a failed try and is not rethrown. For
        /// example, two timeouts followed by a success return true after three pings, while five
        /// failures return false.
        /// </summary>
        public static bool NetworkPing(string url)
        {
            int i = 0;
            bool status = false;
            do
            {
                // A new Ping is created for each try and disposed after it.
                Ping ping = Ping_Ctor();
                try
                {
                    if (PingReply_Status(Ping_Send(ping, url)) == IPStatus.Success)
                    {
                        status = true;
                        // The finally block still disposes this try's Ping before the return
                        // leaves the method.
                        return status;
                    }
                }
                catch
                {
                    status = false;
                }
                finally
                {
                    ping.Dispose();
                }
                // The loop ends after the fifth try.
                i++;
            }
            while (i < 5 && !status);
            return status;
        }

        /// <summary>
        /// Thin wrappers around the framework calls follow; all of the network, delegate and ping
        /// access above goes through them.
        /// </summary>
        internal static void NetworkChange_AddNetworkAvailabilityChanged(NetworkAvailabilityChangedEventHandler handler)
        {
            NetworkChange.NetworkAvailabilityChanged += handler;
        }

        internal static void NetworkChange_AddNetworkAddressChanged(NetworkAddressChangedEventHandler handler)
        {
            NetworkChange.NetworkAddressChanged += handler;
        }

        internal static Delegate Delegate_Combine(Delegate a, Delegate b)
        {
            return Delegate.Combine(a, b);
        }

        internal static Delegate Delegate_Remove(Delegate source, Delegate value)
        {
            return Delegate.Remove(source, value);
        }

        internal static void NetworkChange_RemoveNetworkAvailabilityChanged(NetworkAvailabilityChangedEventHandler handler)
        {
            NetworkChange.NetworkAvailabilityChanged -= handler;
        }

        internal static void NetworkChange_RemoveNetworkAddressChanged(NetworkAddressChangedEventHandler handler)
        {
            NetworkChange.NetworkAddressChanged -= handler;
        }

        internal static bool NetworkInterface_GetIsNetworkAvailable()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }

        internal static NetworkInterface[] NetworkInterface_GetAllNetworkInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces();
        }

        internal static OperationalStatus NetworkInterface_OperationalStatus(NetworkInterface networkInterface)
        {
            return networkInterface.OperationalStatus;
        }

        internal static NetworkInterfaceType NetworkInterface_NetworkInterfaceType(NetworkInterface networkInterface)
        {
            return networkInterface.NetworkInterfaceType;
        }

        internal static IPv4InterfaceStatistics NetworkInterface_GetIPv4Statistics(NetworkInterface networkInterface)
        {
            return networkInterface.GetIPv4Statistics();
        }

        internal static long IPv4InterfaceStatistics_BytesReceived(IPv4InterfaceStatistics iPv4InterfaceStatistics)
        {
            return iPv4InterfaceStatistics.BytesReceived;
        }

        internal static long IPv4InterfaceStatistics_BytesSent(IPv4InterfaceStatistics iPv4InterfaceStatistics)
        {
            return iPv4InterfaceStatistics.BytesSent;
        }

        internal static Ping Ping_Ctor()
        {
            return new Ping();
        }

        internal static PingReply Ping_Send(Ping ping, string url)
        {
            return ping.Send(url);
        }

        internal static IPStatus PingReply_Status(PingReply pingReply)
        {
            return pingReply.Status;
        }
    }

    public class NetworkStatusChangedArgs : EventArgs
    {
        private bool m_bAvailable;
        /// <summary>
        /// Creates a new NetworkStatusChangedArgs.
        /// </summary>
        /// <param name="networkAvailable">
        /// Indicates if the network is available.
        /// </param>
        public NetworkStatusChangedArgs(bool networkAvailable)
        {
            m_bAvailable = networkAvailable;
        }

        /// <summary>
        /// Indicates if the network is available.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return m_bAvailable;
            }
        }
    }
}
