using System;

namespace Peldevio.Infrastructure.WPF.Metadata
{
	/// <summary>
	/// Attribute indicating that the assembly should be ignored if the application is in design time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Assembly)]
	public sealed class IgnoreAtDesignTimeAttribute : Attribute
	{
	}
}
