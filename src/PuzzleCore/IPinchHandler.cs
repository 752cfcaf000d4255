/*
 * Defines a Unity event system handler that receives PinchEventData in OnPinch.
 */
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;


namespace PuzzleCore
{
	public interface IPinchHandler : IEventSystemHandler
	{
		void OnPinch (PinchEventData data);
	}
}
