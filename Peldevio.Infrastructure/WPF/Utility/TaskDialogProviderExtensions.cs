/*
 * Shorter overloads for ITaskDialogProvider. Each one fills in defaults and passes control down to
 * the full five-argument method.
 */
namespace Peldevio.Infrastructure.WPF.Utility
{
    public static class TaskDialogProviderExtensions
    {
        public static TaskDialogResult ShowTaskDialog(this ITaskDialogProvider dialog, string text)
        {
            // This call binds to the four-argument extension below, because the interface method
            // needs five arguments. For example, ShowTaskDialog("Saved") becomes ("Saved", null,
            // null, Ok, Question), so even a text-only dialog shows the Question icon.
            return dialog.ShowTaskDialog(text, null, null, TaskDialogButtons.Ok);
        }

        public static TaskDialogResult ShowTaskDialog(this ITaskDialogProvider dialog, string text, string instruction)
        {
            // A null caption and the default button and icon are left for the native dialog to
            // handle.
            return dialog.ShowTaskDialog(text, instruction, null, TaskDialogButtons.Ok, TaskDialogIcon.Question);
        }

        public static TaskDialogResult ShowTaskDialog(this ITaskDialogProvider dialog, string text, string instruction, string caption)
        {
            return dialog.ShowTaskDialog(text, instruction, caption, TaskDialogButtons.Ok, TaskDialogIcon.Question);
        }

        public static TaskDialogResult ShowTaskDialog(this ITaskDialogProvider dialog, string text, string instruction, string caption, TaskDialogButtons buttons)
        {
            return dialog.ShowTaskDialog(text, instruction, caption, buttons, TaskDialogIcon.Question);
        }
    }
}
