/*
 * Holds the data for one store screen: a header text, a decoration sprite and the list of packages
 * to offer. The values are set once in the constructor. The list reference is stored as given, so
 * later changes to that list show up here.
 */
namespace Alsanor.DiamondDash.CoreGame.MainMenu.ShopCoinsOrGold.Models
{
	using System.Collections.Generic;
	using CoreGame.Models;
	using UnityEngine;
	using UnityEngine.UI;
	using TMPro;

	public class StoreConfigurationModel : BaseVO
	{
		public Sprite DecorationSprite { get; private set; }

		public string HeaderText { get; private set; }

		public List<StorePackageModel> StorePackageModels { get; private set; }

		public StoreConfigurationModel(string headerText, List<StorePackageModel> storePackageModels,
										Sprite decorationSprite)
		{
			HeaderText = headerText;
			DecorationSprite = decorationSprite;
			StorePackageModels = storePackageModels;
		}
	}
}
