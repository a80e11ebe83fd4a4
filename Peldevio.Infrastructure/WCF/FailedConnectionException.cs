using System;
using System.Runtime.Serialization;

namespace Peldevio.Infrastructure.WCF
{
	/// <summary>
	/// Used to indicate a failure to connect to a WCF service.
	/// </summary>
	[Serializable]
	public sealed class FailedConnectionException : ServiceException
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="FailedConnectionException"/> class.
		/// </summary>
		/// <param name="address"></param>
		public FailedConnectionException(string address) : base("Failed to connect to a service hosted at " + address)
		{
		}

		private FailedConnectionException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}
	}
}
