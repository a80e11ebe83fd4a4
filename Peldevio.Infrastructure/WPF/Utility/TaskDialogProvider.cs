/*
 * Shows a native Windows task dialog by calling TaskDialog in comctl32.dll. It is exported for run
 * time only, so ViewModelCatalog drops it when a designer is attached.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Peldevio.Infrastructure.WPF.Metadata;

namespace Peldevio.Infrastructure.WPF.Utility
{
    [ExportService(typeof(ITaskDialogProvider), ServiceType.RunTime)]
    public sealed class TaskDialogProvider : ITaskDialogProvider
    {
        /// <summary>
        /// CharSet.Unicode marshals the title, instruction and content strings as wide strings, as
        /// the native function expects.
        /// </summary>
        [DllImport("comctl32.dll", CharSet = CharSet.Unicode)]
        private static extern int TaskDialog(IntPtr hWndParent, IntPtr hInstance, string pszWindowTitle, string pszMainInstruction, string pszContent, int dwCommonButtons, IntPtr pszIcon, out int pnButton);

        private TaskDialogResult ShowInternal(string text, string instruction, string caption, TaskDialogButtons buttons, TaskDialogIcon icon)
        {
            int result;
            // Zero for the parent handle gives the dialog no owner window. The icon enum value is
            // passed as an integer resource identifier inside an IntPtr.
            int ret = TaskDialog(IntPtr.Zero, IntPtr.Zero, caption, instruction, text, (int)buttons, new IntPtr((int)icon), out result);

            // The native function returns an HRESULT, where zero means success. Any other value is
            // wrapped in a Win32Exception carrying that code.
            if(ret != 0)
            {
                throw new Win32Exception(ret, "An error occurred whilst invoking the Win32 TaskDialog utility.");
            }

            // The native call writes the identifier of the pressed button to the out value, which
            // is cast directly to TaskDialogResult.
            return (TaskDialogResult)result;
        }

        public TaskDialogResult ShowTaskDialog(string text, string instruction, string caption, TaskDialogButtons buttons, TaskDialogIcon icon)
        {
            return ShowInternal(text, instruction, caption, buttons, icon);
        }
    }
}
