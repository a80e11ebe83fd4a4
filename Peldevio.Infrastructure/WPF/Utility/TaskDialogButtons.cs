/*
 * Bit flags for dialog buttons, combined with OR; for example Ok | Cancel gives 1 + 8 = 9.
 */
using System;
namespace Peldevio.Infrastructure.WPF.Utility {
	[Flags]
	public enum TaskDialogButtons {
		Ok = 1,
		Cancel = 8,
		Yes = 2,
		No = 4,
		Retry = 16,
		Close = 32
	}
}
