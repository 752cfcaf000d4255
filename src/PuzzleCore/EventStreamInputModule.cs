using UnityEngine.EventSystems;

namespace PuzzleCore
{
	/// <summary>
	/// The input module that passes the player's touches to the board during play; the level
	/// editor turns it off while editing.
	/// </summary>
	public class EventStreamInputModule : BaseInputModule
	{
	}
}
