/*
 * Six connection states: normal, recovery and DFU, each connected or disconnected.
 */
namespace DeviceService
{
    public enum DeviceStateType
    {
        STATE_NORMAL_CONNECT,
        STATE_NORMAL_DISCONNECT,
        STATE_RECOVERY_CONNECT,
        STATE_RECOVERY_DISCONNECT,
        STATE_DFU_CONNECT,
        STATE_DFU_DISCONNECT
    }
}
