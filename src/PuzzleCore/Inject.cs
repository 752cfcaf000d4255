using System;
using JetBrains.Annotations;

namespace PuzzleCore
{
	/// <summary>
	/// Marks a field or property that PuzzleCore.Injector fills. Named without the Attribute suffix,
	/// as the game's own Inject is, so [Inject] picks one by the usings alone.
	/// </summary>
	[MeansImplicitUse]
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
	public class Inject : Attribute
	{
	}
}
