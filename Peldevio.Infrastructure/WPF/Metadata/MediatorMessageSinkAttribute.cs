/*
 * Marks a method as a handler for a named mediator message. Several attributes on one method
 * register it once per message.
 */
using System;
using Peldevio.Infrastructure.WPF.Mediation;

namespace Peldevio.Infrastructure.WPF.Metadata
{
	/// <summary>
	/// Marks a method to receive messages when they are dispatched through the <see cref="IMediator"/> service.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true, Inherited = false)]
	public sealed class MediatorMessageSinkAttribute : Attribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MediatorMessageSinkAttribute" /> class.
		/// </summary>
		public MediatorMessageSinkAttribute(string message)
		{
			// This string is the key the mediator matches when NotifyColleagues is called.
			Message = message;
		}
		
		/// <summary>
		/// Gets the message.
		/// </summary>
		public string Message { get; private set; }
	}
}
