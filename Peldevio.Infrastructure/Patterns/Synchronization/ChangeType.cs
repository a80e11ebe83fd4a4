/*
 * Kinds of synchronization change stored as uint; zero is Invalid, so a default value reads as
 * Invalid.
 */
namespace Peldevio.Infrastructure.Patterns.Synchronization {
	public enum ChangeType : uint {
		Invalid = 0,
		Add = 1,
		Update = 2,
		Delete = 3
	}
}
