/*
 * Holds the ordered list of navigation button entries (type, sprite and title key); owners copy it
 * and remove locked types from the copy.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu
{
	[CreateAssetMenu(menuName = "DD/NewHomeButtonSettings")]
	public class NewHomeButtonSettings : ScriptableObject
	{
		[System.Serializable]
		public class Entry
		{
			public NewHomeButtonType ButtonType;
			public Sprite Sprite;
			public string TitleKey;
		}

		public List<Entry> Entries;

		public void Setup(NewHomeButtonSettings other)
		{
			// Copies the list but shares the Entry objects with the source.
			Entries = new List<Entry> (other.Entries);
		}

		public Entry GetEntry(int id)
		{
			return Entries [id];
		}

		public void Remove(NewHomeButtonType type)
		{
			// Removes every entry of that type; nothing changes if none match.
			Entries.RemoveAll (e => e.ButtonType == type);
		}
	}
}
