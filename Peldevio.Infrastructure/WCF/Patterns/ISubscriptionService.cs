using System.ServiceModel;
namespace Peldevio.Infrastructure.WCF.Patterns {
	/// <summary>
	/// Represents a generic subscription-based service contract to which clients can subscribe
	/// </summary>
	[ServiceContract(SessionMode=SessionMode.Required)]
	public interface ISubscriptionService {
		/// <summary>
		/// Creates a new subscription to the service provided that a subscription did not already exist
		/// </summary>
		[OperationContract(IsInitiating=true)]
		void Subscribe();
		/// <summary>
		/// Removes the existing subscription from the service if the subscription already exists
		/// </summary>
		[OperationContract(IsTerminating=true)]
		void Unsubscribe();
	}
}
