/*
 * Shows a task dialog with text, instruction, caption, buttons and icon, returning the chosen
 * result.
 */
namespace Peldevio.Infrastructure.WPF.Utility {
	public interface ITaskDialogProvider {
		TaskDialogResult ShowTaskDialog(string text, string instruction, string caption, TaskDialogButtons buttons, TaskDialogIcon icon);
	}
}
