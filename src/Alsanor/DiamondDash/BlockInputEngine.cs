/*
 * Shows a blocker object to stop UI input while any lock token is held, or for one frame, and logs
 * the lock causes if a lock outlasts a timeout. Callers keep the token from LockInput and pass it
 * back to UnlockInput. Update recomputes the state every frame and toggles blockerImage only when
 * the state changes. AddClickListener checks every engine in the scene at click time and drops the
 * click if any of them is blocked.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanor.DiamondDash;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash
{
	/// <summary>
	/// Tokens are matched by reference on unlock, so two tokens with the same cause count as
	/// separate locks.
	/// </summary>
	public class BlockInputToken
	{
		/// <summary>
		/// the reason why the screen got blocked
		/// </summary>
		public readonly string cause;

		public BlockInputToken(string cause)
		{
			this.cause = cause;
		}
	}

	public class BlockInputEngine : MonoBehaviour, IBlockInputEngine
    {
		public string contextNameForDebug;
        public GameObject blockerImage; // must be injected

		bool _blockedForOneFrame = false;
		bool _previousBlockState = false;
    	readonly List<BlockInputToken> _blockTokens = new List<BlockInputToken>();

		TimeoutBehaviour _timeoutBehaviour;
		private const float TIMEOUT = 20f;

		private TimeoutBehaviour TimeoutBehaviour
		{
			get
			{
				if (_timeoutBehaviour == null)
				{
					_timeoutBehaviour = gameObject.AddComponent<TimeoutBehaviour>();
				}

				return _timeoutBehaviour;
			}
		}

		public BlockInputToken LockInput(string cause)
		{
			BlockInputToken token = new BlockInputToken(cause);
			_blockTokens.Add(token);
			UpdateBlockStatus();
            return token;
		}

        /// <summary>
        /// Removal does not refresh the blocker; it hides on the next Update once no token or
        /// one-frame lock remains. A token that was already released is ignored.
        /// </summary>
        public void UnlockInput(BlockInputToken token)
        {
            _blockTokens.Remove(token);
		}

		/// <summary>
		/// UpdateBlockStatus clears the flag before it checks the state, so the blocker hides on
		/// the following Update unless a token is held.
		/// </summary>
		public void LockInputOneFrame()
		{
			blockerImage.SetActive(true);
			_previousBlockState = true;
			_blockedForOneFrame = true;
		}

		/// <summary>
		/// This Method Checks, if updating the BlockState is Necessary.
		/// Only enable or diable or the button if it changed.
		///
		/// This method should only be called by this class!
		/// </summary>
		private void UpdateBlockStatus()
		{
			_blockedForOneFrame = false;
			var blocked = IsBlocked();
			if(blocked != _previousBlockState) {
				blockerImage.SetActive(blocked);
				_previousBlockState = blocked;

				if (blocked)
				{
					TimeoutBehaviour.StartTimeoutRoutine(TIMEOUT, TimeoutHandler);
				}
				else
				{
					TimeoutBehaviour.StopTimeoutRoutine();
				}
			}
		}

		void Update()
		{
			UpdateBlockStatus();
		}

		public bool IsBlocked()
		{
			return (_blockTokens.Count > 0) || _blockedForOneFrame;
		}

		public static bool IsAnyBlockInputEngineLocked()
		{
			BlockInputEngine[] blockEngines = FindObjectsOfType<BlockInputEngine>();
			foreach (BlockInputEngine engine in blockEngines)
			{
				if (engine.IsBlocked())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Example: a 20-second wait with causes load and popup gives "20", "load" and "popup",
		/// each followed by a tab.
		/// </summary>
		private void TimeoutHandler(float waitingTime)
		{
			StringBuilder sb = new StringBuilder();

			sb.AppendFormat("{0}\t", waitingTime.ToString());
			foreach (BlockInputToken t in _blockTokens)
			{
				sb.AppendFormat("{0}\t", t.cause);
			}

			string description = sb.ToString();
			WooDebug.LogWarning("Lock input timeout: " + contextNameForDebug, description);
		}
	}

	public static class BlockInputEngineExtensions
	{
		public static void AddClickListener(this Button button, System.Action action)
		{
			button.onClick.AddListener(() =>
			{
				if (!BlockInputEngine.IsAnyBlockInputEngineLocked())
				{
					action.Invoke();
				}
			});
		}
	}
}
