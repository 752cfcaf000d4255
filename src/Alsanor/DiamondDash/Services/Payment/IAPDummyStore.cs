/*
 * Store controller whose methods all do nothing, for use where no real store is wanted. Besides
 * the Unity product overloads, it also accepts this namespace's own Product type. The products
 * property has a private setter that nothing in this class assigns, so it reads null.
 */
using System;
using UnityEngine.Purchasing;

namespace Alsanor.DiamondDash.Services.Payment
{
	public class IAPDummyStore : IStoreController
	{
		public void InitiatePurchase(Product product, string payload)
		{
		}

		public void InitiatePurchase (UnityEngine.Purchasing.Product product, string payload)
		{
		}

		public void InitiatePurchase (string productId, string payload)
		{
		}

		public void InitiatePurchase (UnityEngine.Purchasing.Product product)
		{
		}

		public void InitiatePurchase(Product product)
		{
		}

		public void InitiatePurchase(string productId)
		{
		}

		public void FetchAdditionalProducts(System.Collections.Generic.HashSet<ProductDefinition> products, System.Action successCallback, System.Action<InitializationFailureReason> failCallback)
		{
		}

		public void ConfirmPendingPurchase(UnityEngine.Purchasing.Product product)
		{
		}

		public void ConfirmPendingPurchase(Product product)
		{
		}

		public ProductCollection products { get; private set; }
	}
}
