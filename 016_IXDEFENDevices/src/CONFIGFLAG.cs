using System;

namespace IXDEFEN.Devices
{
    /// <summary>
    /// Values are single bits and may be combined in one config flags value.
    /// </summary>
    [Flags]
    public enum CONFIGFLAG
    {
        DISABLED = 0x00000001,     // Disabled
        REMOVED = 0x00000002,     // Removed
        MANUAL_INSTALL = 0x00000004,     // ManualInstall
        IGNORE_BOOT_LC = 0x00000008,     // IgnoreBootLogConfig
        NET_BOOT = 0x00000010,     // NeedsNetBoot
        REINSTALL = 0x00000020,     // Reinstall
        FAILEDINSTALL = 0x00000040,     // FailedInstall
        CANTSTOPACHILD = 0x00000080,     // CantStopChild
        OKREMOVEROM = 0x00000100,     // OkRemoveRom
        NOREMOVEEXIT = 0x00000200,     // NoRemoveExit
        FINISH_INSTALL = 0x00000400,     // FinishInstall
        NEEDS_FORCED_CONFIG = 0x00000800,     // NeedsForcedConfig
        NETBOOT_CARD = 0x00001000,     // NetBootCard
        PARTIAL_LOG_CONF = 0x00002000,     // PartialLogConfig
        SUPPRESS_SURPRISE = 0x00004000,     // SuppressUnexpectedHotRemove
        VERIFY_HARDWARE = 0x00008000,     // VerifyHardwareOnBoot

        /// <summary>
        /// Bits from here up sit above the low 16 bits and are combined with them the same way.
        /// </summary>
        FINISHINSTALL_UI = 0x00010000,     // Needs to run finish-install but only if the UI is already present.
        FINISHINSTALL_ACTION = 0x00020000,     // Needs to run finish-install treated as a SETUP device (used by NTPRINT)
        BOOT_DEVICE = 0x00040000,     // This node is a boot device.  Send BOOT before SETUP.
        /// <summary>
        /// New bits must stay distinct single bits so combined values decode unambiguously.
        /// </summary>
        NEEDS_CLASS_CONFIG = 0x00080000,
    }
}
