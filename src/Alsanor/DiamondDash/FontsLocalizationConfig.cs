/*
 * Holds serialized lists that pair original TextMeshPro fonts and materials with replacements, and
 * looks up each pair in either direction. Forward lookups give the asset to show for the active
 * charset. Reverse lookups recover the original from a label that currently shows a replacement.
 * Every lookup takes the first matching entry, so with duplicates the earlier entry wins. A miss
 * logs an error naming this asset and returns null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace Alsanor.DiamondDash
{
	public class FontsLocalizationConfig : ScriptableObject
	{
		[Serializable]
		public class FontReplacementEntry
		{
			public TMP_FontAsset original;
			public TMP_FontAsset replacement;
		}

		[Serializable]
		public class MaterialReplacementEntry
		{
			public Material original;
			public Material replacement;
		}

        /// <summary>
        /// Entries are matched by reference equality on the asset fields, except in the name-based
        /// material overload.
        /// </summary>
        public List<FontReplacementEntry> fontReplacements = new List<FontReplacementEntry>();
        public List<MaterialReplacementEntry> materialReplacements = new List<MaterialReplacementEntry>();

		public TMP_FontAsset FindReplacementForFont(TMP_FontAsset original)
		{
			FontReplacementEntry entry = fontReplacements.Find(e => e.original == original);
			if (entry != null)
			{
				return entry.replacement;
			}
			Debug.LogError("Font replacement not found For " + original.name + " in " + name);
			return null;
		}

		public TMP_FontAsset FindOriginalForFont(TMP_FontAsset replacement)
		{
			FontReplacementEntry entry = fontReplacements.Find(e => e.replacement == replacement);
			if (entry != null)
			{
				return entry.original;
			}
			Debug.LogError("Font original not found For " + replacement.name + " in " + name);
			return null;
		}

		public Material FindReplacementForMaterial(Material original)
		{
			MaterialReplacementEntry entry = materialReplacements.Find(e => e.original == original);
			if (entry != null)
			{
				return entry.replacement;
			}
			Debug.LogError("Material replacement not found For " + original.name + " in " + name);
			return null;
		}

		public Material FindReplacementForMaterial(string originalMaterialName)
		{
			// Matches on the original material's name, so two originals that share a name resolve
			// to whichever is listed first.
			MaterialReplacementEntry entry = materialReplacements.Find(e => String.Equals(e.original.name, originalMaterialName));
			if (entry != null)
			{
				return entry.replacement;
			}
			Debug.LogError("Material replacement not found For " + originalMaterialName + " in " + name);
			return null;
		}

		public Material FindOriginalForMaterial(Material replacement)
		{
			MaterialReplacementEntry entry = materialReplacements.Find(e => e.replacement == replacement);
			if (entry != null)
			{
				return entry.original;
			}
			Debug.LogError("Material original not found For " + replacement.name + " in " + name);
			return null;
		}

	}
}
