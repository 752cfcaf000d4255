using UnityEngine;

namespace PuzzleCore
{
	/// <summary>
	/// A MonoBehaviour that, on waking, registers itself with the Injector (under its class and its
	/// [RegisterAs] types) and gets its [Inject] members filled.
	/// </summary>
	public abstract class View : MonoBehaviour
	{
		protected virtual void Awake()
		{
			Injector.Set(GetType(), this);
			Injector.Inject(this);
		}
	}
}
