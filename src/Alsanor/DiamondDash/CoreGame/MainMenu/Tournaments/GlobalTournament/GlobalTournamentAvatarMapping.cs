/*
 * Asset that maps each profile image to a sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament
{
	[CreateAssetMenu(menuName  = "DD/Create GT avatar mapping")]
	public class GlobalTournamentAvatarMapping : ScriptableObject
	{
		public List<Entry> Entries;

		public Entry GetEntry(ProfileImage profileImage)
		{
			// Returns the first entry whose profile image matches, or null when none does.
			return Entries.Find(e => e.ProfileImage == profileImage);
		}

		[Serializable]
		public class Entry
		{
			public ProfileImage ProfileImage;
			public Sprite Sprite;
		}
	}
		
}
