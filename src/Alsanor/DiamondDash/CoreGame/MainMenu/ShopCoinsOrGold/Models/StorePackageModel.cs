/*
 * Describes one store package by the purchase id used to look up its configured product and the
 * sprite drawn on its entry. Both values are fixed at construction.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold.Models
{
	using CoreGame.Models;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public class StorePackageModel : BaseVO
	{
		public Sprite DecorationSprite { get; private set; }

		public string PurchaseId { get; private set; }

		public StorePackageModel(string purchaseId, Sprite decorationSprite)
		{
			PurchaseId = purchaseId;
			DecorationSprite = decorationSprite;
		}
	}
}
