/*
 * Copies a TaskDialog's settings into unmanaged memory so a native task dialog config can be
 * passed by pointer. The button collection packs custom or radio buttons into one contiguous
 * TASKDIALOG_BUTTON array. The config object builds two such arrays, points the TASKDIALOGCONFIG
 * at them, and marshals the config into its own block exposed as Handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using IXDEFEN.TaskDialogs.Native;

namespace IXDEFEN.TaskDialogs
{
    internal class TaskDialogNativeButtonCollection : IDisposable
    {
        /// <summary>
        /// Tracks each allocated block so Dispose frees it, and after Clear a repeat Dispose frees
        /// nothing.
        /// </summary>
        private readonly List<IntPtr> _nativePtrs = new List<IntPtr>();

        public TaskDialogNativeButtonCollection(IEnumerable<TaskDialogCustomButtonBase> managedButtons)
        {
            // With no buttons, NativeArrayHandle stays IntPtr.Zero and NativeArrayLength stays 0,
            // which the config passes on as an empty array.
            if(managedButtons.Count() == 0)
            {
                return;
            }
            // The block is the count times the struct size; 3 buttons of size S take 3*S bytes.
            IntPtr pNativeButton = Marshal.AllocHGlobal(managedButtons.Count() * Marshal.SizeOf(typeof(TASKDIALOG_BUTTON)));
            try
            {
                var ptr = pNativeButton;
                foreach(var managedButton in managedButtons)
                {
                    // fDeleteOld is false because the fresh block holds no earlier structure to
                    // release.
                    Marshal.StructureToPtr(new TASKDIALOG_BUTTON
                    {
                        pszButtonText = managedButton.Text,
                        nButtonID = (int)managedButton.ID
                    }, ptr, false);
                    // Element i ends up at offset i*S.
                    ptr = IntPtr.Add(ptr, Marshal.SizeOf(typeof(TASKDIALOG_BUTTON)));
                }
                _nativePtrs.Add(pNativeButton);
                NativeArrayHandle = pNativeButton;
                NativeArrayLength = managedButtons.Count();
            }
            catch
            {
                Marshal.FreeHGlobal(pNativeButton);
                pNativeButton = IntPtr.Zero;
                throw;
            }
        }

        public IntPtr NativeArrayHandle { get; }

        public int NativeArrayLength { get; }

        ~TaskDialogNativeButtonCollection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            foreach (var handle in _nativePtrs)
            {
                for (int i = 0; i < NativeArrayLength; i++)
                {
                    // Releases memory owned by each element's fields before the block itself is
                    // freed.
                    Marshal.DestroyStructure(IntPtr.Add(handle, i * Marshal.SizeOf(typeof(TASKDIALOG_BUTTON))), typeof(TASKDIALOG_BUTTON));
                }
                Marshal.FreeHGlobal(handle);
            }
            _nativePtrs.Clear();
        }
    }

    internal class TaskDialogNativeConfig : IDisposable
    {
        private TaskDialogNativeButtonCollection _customButtons;
        private TaskDialogNativeButtonCollection _radioButtons;

        public TaskDialogNativeConfig(TaskDialog taskDialog)
        {
            TASKDIALOGCONFIG config = taskDialog.GetConfig();

            _customButtons = new TaskDialogNativeButtonCollection(taskDialog.CustomButtons);
            // Only the address is stored, so the button arrays must outlive any use of Handle.
            config.pButtons = _customButtons.NativeArrayHandle;
            config.cButtons = _customButtons.NativeArrayLength;

            _radioButtons = new TaskDialogNativeButtonCollection(taskDialog.RadioButtons);
            config.pRadioButtons = _radioButtons.NativeArrayHandle;
            config.cRadioButtons = _radioButtons.NativeArrayLength;

            Handle = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(TASKDIALOGCONFIG)));
            // Handle gets a copy, so later changes to config do not reach it.
            Marshal.StructureToPtr(config, Handle, false);
        }

        ~TaskDialogNativeConfig()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Zeroing Handle lets a second Dispose skip the free.
            if(Handle != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(Handle);
                Handle = IntPtr.Zero;
            }
            _customButtons?.Dispose();
            _customButtons = null;
            _radioButtons?.Dispose();
            _radioButtons = null;
        }
        public IntPtr Handle { get; private set; }
    }
}
