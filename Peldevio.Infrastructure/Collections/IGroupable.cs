using System;
using Peldevio.Infrastructure.Utilities;

namespace Peldevio.Infrastructure.Collections {
	/// <summary>
	/// Represents an object that can be categorized into groups by some identifying key
	/// </summary>
	/// <typeparam name="TGroupKey">The type of object used to identify the object's group</typeparam>
	public interface IGroupable<TGroupKey> {
		event EventHandler<DeltaEventArgs<TGroupKey>> GroupChanged;

		/// <summary>
		/// Gets or sets the group that the object belongs to
		/// </summary>
		TGroupKey Group {get; set;}
	}
}
