/*
 * Defines a bit-flag set of special diamond kinds, each a single bit starting at 0x2, plus an
 * extension method that tests a flag through EnumUtils.
 */
using System;
using System.Runtime.CompilerServices;

namespace Alsanor.DiamondDash.CoreGame
{
	[Flags]
	public enum IngameDiamondTypes
	{
		None = 0,
		MagicDiamond = 0x2,
		PlasmaDiamond = 0x4,
		LaserDiamond = 0x8,
		FriendsDiamond = 0x10,
		GoldDiamond = 0x20,
	    TripleMagicDiamond = 0x40,		    // 	0100 0000
	    LoveBurstDiamond = 0x80,            // 	1000 0000
	    FirebombDiamond = 0x100,
	    PlasmaFireDiamond = 0x200,
	    /// <summary>
	    /// Combines MagicDiamond 0x2 and PlasmaDiamond 0x4 into 0x6; no member in this enum uses
	    /// bit 0x1.
	    /// </summary>
	    AllNormal = MagicDiamond |          // 	0000 0010
		    PlasmaDiamond                   // 	0000 0100
	}

	public static class IngameDiamondTypesExtensions
	{
		/// <summary>
		/// Lets callers write value.IsFlagSet(flag); the actual bit test is done by
		/// EnumUtils.IsFlagSet.
		/// </summary>
		public static bool IsFlagSet(this IngameDiamondTypes value, IngameDiamondTypes flag)
		{
			return EnumUtils.IsFlagSet(value, flag);
		}
	}
}
