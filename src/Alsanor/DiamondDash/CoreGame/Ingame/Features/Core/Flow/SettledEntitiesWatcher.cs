/*
 * Raises EntitiesSettled once each time the board goes from busy to idle. The board counts as busy
 * if the round is not playing, an action is scheduled, an entity is moving, or entities were or
 * will be removed.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow
{
	using PuzzleCore;

	public class SettledEntitiesWatcher : Feature
	{
		[Inject]
		private Round _round;

		[Inject]
		private DelayedActionSystem _actionSystem;

		[Inject]
		private MoveSystem _moveSystem;

		[Inject]
		private RemoveEntitySystem _removeEntitySystem;

		[Inject]
		private Events _events;

		/// <summary>
		/// This starts as true, so no event fires until the board has been busy at least once.
		/// </summary>
		private bool _entitiesSettled = true;

		public bool AreAllEntitiesSettled
		{
			get { return _entitiesSettled; }
		}

		public void OnPostGameUpdate()
		{
			if (!this._round.playing || this._actionSystem.HasScheduledAction || this._moveSystem.HasMovingEntities || this._removeEntitySystem.didOrWillRemoveEntities)
			{
				this._entitiesSettled = false;
			}
			else if (!this._entitiesSettled)
			{
				this._entitiesSettled = true;
				this._events.EntitiesSettled();
			}
		}
	}
}
