/*
 * Icons a task dialog can show; Question is zero and the remaining entries count down by one from
 * 0xFFFF to 0xFFF7.
 */
namespace Peldevio.Infrastructure.WPF.Utility {
	public enum TaskDialogIcon {
		Question          = 0,
		Warning           = 0xFFFF,
		Stop              = 0xFFFE,
		Information       = 0xFFFD,
		SecurityShield    = 0xFFFC,
		SecurityShieldBlue= 0xFFFB,
		SecurityWarning   = 0xFFFA,
		SecurityError     = 0xFFF9,
		SecuritySuccess   = 0xFFF8,
		SecurityShieldGray= 0xFFF7
	}
}
