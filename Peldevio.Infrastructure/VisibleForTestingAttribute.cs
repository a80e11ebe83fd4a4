using System;

namespace Peldevio.Infrastructure
{
	/// <summary>
	/// An attribute used to decorate program elements that are otherwise highly-privatized, 
	/// but for test purposes are exposed to test assemblies or elevated privileges. 
	/// </summary>
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	public sealed class VisibleForTestingAttribute : Attribute
	{
	}
}
