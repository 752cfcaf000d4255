/*
 * Defines a Unity event system handler that receives PinchEventData in OnPinchEnd.
 */
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;


namespace PuzzleCore
{
	public interface IPinchEndHandler : IEventSystemHandler
	{
		void OnPinchEnd (PinchEventData data);
	}
}
