using System;
using System.Runtime.InteropServices;
using IXDEFEN.TaskDialogs;
using IXDEFEN.TaskDialogs.Native;
using Xunit;

namespace MacDrive.Tests.TaskDialogs
{
    public class TaskDialogTests
    {
        /// <summary>
        /// Reads a field of the native TASKDIALOGCONFIG at its marshalled offset. The reader sets
        /// the width.
        /// </summary>
        static T Field<T>(IntPtr config, string name, Func<IntPtr, int, T> read)
            => read(config, (int)Marshal.OffsetOf(typeof(TASKDIALOGCONFIG), name));

        [Fact]
        public void CrashConsentDialogReachesTheNativeConfig()
        {
            // As the crash reporter builds its consent dialog.
            var dialog = new TaskDialog
            {
                CanBeCancelled = false,
                DefaultButtonID = TaskDialogButtonID.Yes,
                MainIcon = TaskDialogCommonIcon.Warning,
            };
            dialog.AddCustomButton("Send Information", TaskDialogButtonID.Yes);
            dialog.AddCustomButton("Don't Send", TaskDialogButtonID.Custom1);

            // The native config owns unmanaged memory, freed when this method ends.
            using var native = new TaskDialogNativeConfig(dialog);
            IntPtr buttons = Field(native.Handle, "pButtons", Marshal.ReadIntPtr);
            Assert.Equal(2, Field(native.Handle, "cButtons", Marshal.ReadInt32));
            Assert.Equal(6, Field(native.Handle, "nDefaultButton", Marshal.ReadInt32));
            // The common icon goes in hMainIcon as 0xFFFF, not as a handle, so the flags stay
            // clear.
            Assert.Equal(0xFFFF, Field(native.Handle, "hMainIcon", Marshal.ReadIntPtr).ToInt32());
            // No cancel, no progress bar and no button style leave every flag clear.
            Assert.Equal(0, Field(native.Handle, "dwFlags", Marshal.ReadInt32));
            // Button IDs are native ints.
            Assert.Equal(6, Marshal.ReadInt32(buttons));
            // The second button lies one TASKDIALOG_BUTTON stride on, with the ID 101.
            Assert.Equal(101, Marshal.ReadInt32(buttons, Marshal.SizeOf(typeof(TASKDIALOG_BUTTON))));
        }

        [Fact]
        public void StylesMapToFlagPairs()
        {
            var dialog = new TaskDialog { ProgressBarStyle = TaskDialogProgressBarStyle.Marquee, CustomButtonStyle = TaskDialogCustomButtonStyle.PlainCommandLink };
            // Marquee needs both progress flags, and a plain command link gives the no-icon form.
            Assert.Equal(TDF.SHOW_PROGRESS_BAR | TDF.SHOW_MARQUEE_PROGRESS_BAR | TDF.USE_COMMAND_LINKS_NO_ICON, dialog.GetConfig().dwFlags);

            dialog.ProgressBarStyle = TaskDialogProgressBarStyle.Standard;
            dialog.CustomButtonStyle = TaskDialogCustomButtonStyle.CommandLink;
            Assert.Equal(TDF.SHOW_PROGRESS_BAR | TDF.USE_COMMAND_LINKS, dialog.GetConfig().dwFlags);

            // The icon set last decides: a handle sets USE_HICON_MAIN, and a common icon after it
            // clears it.
            dialog.MainIconCustom = new IntPtr(42);
            Assert.True(dialog.GetConfig().dwFlags.HasFlag(TDF.USE_HICON_MAIN));
            dialog.MainIcon = TaskDialogCommonIcon.Error;
            Assert.False(dialog.GetConfig().dwFlags.HasFlag(TDF.USE_HICON_MAIN));
            // A value outside the defined styles is rejected by the setter.
            Assert.Throws<ArgumentException>(() => dialog.ProgressBarStyle = (TaskDialogProgressBarStyle)9);
        }
    }
}
