/*
 * Asset listing the countries that can be picked: each entry pairs a country code with its flag
 * sprite and a localization key.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
	[CreateAssetMenu(menuName  = "DD/Create GT flags")]
	public class GlobalTournamentFlags : ScriptableObject
	{
		public List<Entry> Entries;

		[Serializable]
		public class Entry
		{
			public string CountryCode;
			public Sprite FlagSprite;
			public string LocalizationKey = "country_";
		}
	}
}
