using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.WCF
{
	/// <summary>
	/// Used to indicate errors that occur during the communication to and from a WCF service.
	/// </summary>
	[Serializable]
	public class ServiceException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceException"/> class.
		/// </summary>
		/// <param name="message">The message that describes the error.</param>
		public ServiceException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceException"/> class.
		/// </summary>
		/// <param name="innerException">The exception that caused the current exception to be thrown.</param>
		public ServiceException(Exception innerException)
			: base("An error occurred during service communication.", innerException)
		{
		}

		protected ServiceException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
