/*
 * Typed wrapper over the framework WeakReference. It tracks a T without keeping it alive and hands
 * it back already typed, or null once the object has been collected. Serialization goes through
 * the inherited support, via the protected deserialization constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace Peldevio.Infrastructure.Utilities
{
	/// <summary>
	/// Represents a weak reference, which references an object while still allowing 
	/// that object to be reclaimed by garbage collection.
	/// </summary>
	/// <typeparam name="T">A reference type.</typeparam>
	[Serializable]
	public class WeakReference<T> : WeakReference where T : class
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="WeakReference{T}"/> class, referencing 
		/// the specified object.
		/// </summary>
		/// <param name="target">The object to track or null.</param>
		public WeakReference(T target) : base(target) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="WeakReference{T}"/> class, referencing 
		/// the specified object and using the specified resurrection tracking.
		/// </summary>
		/// <param name="target">An object to track.</param>
		/// <param name="trackResurrection">Indicates when to track an object after the garbage collector 
		/// determines that the object is unreachable. true to track an object after 
		/// finalization; false to track an object only until the garbage collector determines 
		/// that it is unreachable.</param>
		public WeakReference(T target, bool trackResurrection) : base(target, trackResurrection) { }

		/// <summary>
		/// Initializes a new instance of the WeakReference<typeparamref name="T"/> class, using
		/// deserialized data from the specified serialization and stream objects.
		/// </summary>
		/// <param name="info">An object that stores the information required to serialize the 
		/// current WeakReference<typeparamref name="T"/> object.</param>
		/// <param name="context">An object that describes the source and destination of the
		/// serialized stream specified by info.</param>
		protected WeakReference(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Gets the object that is being referenced.
		/// </summary>
		public new T Target
		{
			// This property hides rather than overrides Target, so code holding the object as a
			// plain WeakReference still sees the untyped, settable property. If a non-T object is
			// set that way, the as-cast yields null, just as it does after collection. Read the
			// value once into a local and null-check it, because a second read may already return
			// null.
			get { return base.Target as T; }
		}
	}
}
