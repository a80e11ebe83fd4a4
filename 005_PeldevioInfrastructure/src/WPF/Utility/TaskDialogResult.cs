namespace Peldevio.Infrastructure.WPF.Utility {
	public enum TaskDialogResult {
		None = 0,
		Ok = 1,
		Cancel = 2,
		Yes = 4,
		No = 6,
		Retry = 7,
		Close = 8
	}
}
