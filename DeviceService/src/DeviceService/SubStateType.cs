/*
 * Five sub-state values covering none, trust status and lock status.
 */
namespace DeviceService
{
    public enum SubStateType
    {
        STATE_NORMAL_NONE,
        STATE_NORMAL_UNTRUSTED,
        STATE_NORMAL_TRUSTED,
        STATE_NORMAL_LOCKED,
        STATE_NORMAL_UNLOCKED
    }
}
