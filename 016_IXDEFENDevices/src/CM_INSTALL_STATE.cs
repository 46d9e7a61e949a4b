/*
 * Lists four install states, valued 0 to 3 in declared order.
 */
namespace IXDEFEN.Devices
{
    public enum CM_INSTALL_STATE
    {
        INSTALLED,
        NEEDS_REINSTALL,
        FAILED_INSTALL,
        FINISH_INSTALL
    }
}
