/*
 * Routes string-keyed messages with parameters to callbacks registered either per message or per
 * instance.
 */
using System;
namespace Peldevio.Infrastructure.WPF.Mediation {
	public interface IMediator {
		void NotifyColleagues<T>(string message, params T[] parameters);
		void Register(string message, Delegate callback);
		IDisposable Register(object instance);
	}
}
