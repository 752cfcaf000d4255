/*
 * Defines a typed IProxy whose SetAsset and GetAsset take and return T alongside the Object-based
 * members.
 */
using System.Runtime.CompilerServices;

namespace PuzzleCore
{
	public interface IProxy<T> : IProxy
	{
		void SetAsset(T asset);
		T GetAsset();
	}
}
