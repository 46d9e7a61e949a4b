using System;

namespace IXDEFEN.TaskDialogs.Native
{
    /// <summary>
    /// TASKDIALOG_FLAGS bits of TASKDIALOGCONFIG.dwFlags.
    /// </summary>
    [Flags]
    internal enum TDF
    {
        ENABLE_HYPERLINKS = 0x0001,
        USE_HICON_MAIN = 0x0002,
        ALLOW_DIALOG_CANCELLATION = 0x0008,
        USE_COMMAND_LINKS = 0x0010,
        USE_COMMAND_LINKS_NO_ICON = 0x0020,
        EXPAND_FOOTER_AREA = 0x0040,
        EXPANDED_BY_DEFAULT = 0x0080,
        VERIFICATION_FLAG_CHECKED = 0x0100,
        SHOW_PROGRESS_BAR = 0x0200,
        SHOW_MARQUEE_PROGRESS_BAR = 0x0400,
        CALLBACK_TIMER = 0x0800,
        CAN_BE_MINIMIZED = 0x8000,
    }

    /// <summary>
    /// Notifications the dialog sends to its callback.
    /// </summary>
    internal enum TDN : uint
    {
        CREATED = 0,
        BUTTON_CLICKED = 2,
        HYPERLINK_CLICKED = 3,
        TIMER = 4,
        DESTROYED = 5,
        DIALOG_CONSTRUCTED = 7,
        HELP = 9,
    }

    /// <summary>
    /// Messages a live dialog accepts (WM_USER + n).
    /// </summary>
    internal enum TDM : uint
    {
        NAVIGATE_PAGE = 0x0400 + 101,
        CLICK_BUTTON = 0x0400 + 102,
        SET_MARQUEE_PROGRESS_BAR = 0x0400 + 103,
        SET_PROGRESS_BAR_RANGE = 0x0400 + 105,
        SET_PROGRESS_BAR_POS = 0x0400 + 106,
        SET_PROGRESS_BAR_MARQUEE = 0x0400 + 107,
        SET_ELEMENT_TEXT = 0x0400 + 108,
        ENABLE_BUTTON = 0x0400 + 111,
    }

    /// <summary>
    /// Text elements TDM.SET_ELEMENT_TEXT can change.
    /// </summary>
    internal enum TDE : uint
    {
        CONTENT = 0,
        MAIN_INSTRUCTION = 3,
    }
}
