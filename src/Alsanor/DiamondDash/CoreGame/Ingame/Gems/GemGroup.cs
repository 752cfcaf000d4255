/*
 * Wraps entities as a group with an Id that does not depend on their order, built by sorting the
 * entity ids. Groups of 3 or more are valid, and their entities are flagged as group items at
 * construction. A modifier is linked back to the group when it is assigned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems
{
	public class GemGroup
	{
		public const int PrimaryIconTarget = 0;
		public const int ValidMinNumGems = 3;
		public const int MinSizeBigGemGroup = 8;
		public const int MinSizeMidGemGroup = 4;

		/// <summary>
		/// This builder is shared by all instances and is cleared at the start of each Id build.
		/// </summary>
		private static StringBuilder _idStringBuilder = new StringBuilder();
		private IGemGroupModifier _modifier;

		public GemGroup (Entity[] items)
		{
			Items = items;
			InitializeGroupItem ();
		}

		/// <summary>
		/// The set is copied into an array in the set's enumeration order. The Id sorts the ids, so
		/// it does not depend on that order.
		/// </summary>
		public GemGroup (HashSet<Entity> items)
		{
			Items = new Entity[items.Count];
			items.CopyTo (Items);
			InitializeGroupItem ();
		}

		public string Id { get; private set; }

		public Entity[] Items { get; private set; }
		public IGemGroupModifier Modifier {
			get { return _modifier; }
            // The setter calls AssignGemGroup on the new value, so the value must be non-null.
            set
            {
			    _modifier = value;
                _modifier.AssignGemGroup(this);
            }
		}

		public bool IsValid ()
		{
			return Items.Length >= ValidMinNumGems;
		}

		public bool Contains (Entity item)
		{
			return Array.IndexOf<Entity> (Items, item) >= 0;
		}

		public int Size ()
		{
			return Items.Length;
		}

		public bool HasModifier(string id)
		{
			return (Modifier != null) && Modifier.Id == id;
		}

		/// <summary>
		/// Example: entity ids 7, 2 and 5 sort to "|2|5|7". An empty group gets the empty Id.
		/// Groups smaller than 3 leave IsGroupItem unchanged.
		/// </summary>
		void InitializeGroupItem ()
		{
			Id = string.Empty;
			int[] ids = new int[Items.Length];
			for (int i = 0; i < Items.Length; i++) {
				if (IsValid ()) {
					Items [i].IsGroupItem = true;
				}

				ids [i] = Items [i].id;
			}

			Array.Sort (ids);
			_idStringBuilder.Length = 0;

			for (int i = 0; i < ids.Length; i++) {
				_idStringBuilder.Append ("|");
				_idStringBuilder.Append (ids [i].ToString ());
			}

			Id = _idStringBuilder.ToString ();
		}
	}

}
