/*
 * Runs the plasma ball effect when a diamond goes off. ExecuteAsync freezes the game, creates the
 * ball view on the board and starts two parallel coroutines: one places the view at the diamond
 * and destroys it after its animation, the other dissolves gems in rings around the diamond. After
 * the view's explosion delay it shakes the board, reports how many gems were dissolved, optionally
 * scores them and unfreezes the game. The dissolved list is shared between the ring coroutine and
 * ExecuteAsync, so the reported count covers only the rings reached by the time the delay ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Diamonds;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Diamonds.Plasma
{
	public class PlasmaBallEffectController : Controller
	{
		public const float ShakeDuration = 0.4f;

		/// <summary>
		/// The prefab is read through the proxy's asset each time ExecuteAsync creates a ball.
		/// </summary>
		readonly AssetProxy<PlasmaBallEffectView> _plasmaBallFx = PrefabLoader.LoadLater<PlasmaBallEffectView>("PlasmaBallEffect");
		readonly List<Entity> _dissolvedEntities = new List<Entity>();

		[Inject] ScoreSystem _scoreSystem;
		[Inject] Grid _grid;
		[Inject] BoardView _board;
		[Inject] Events _events;
		[Inject] HitEntity _hitEntity;
		[Inject] LevelConfigModel _config;
		[Inject] BoostController _boostController;

		public int DissolvedGemCount { get { return _dissolvedEntities.Count; } }

		public IEnumerator ExecuteAsync(Entity item, int impactSize, IScoreCalculator scoreCalculator = null)
		{
			// Cleared on each call so DissolvedGemCount and the reported count refer only to the
			// latest effect.
			_dissolvedEntities.Clear();

			_events.FreezeGame(true);
			AudioManager.PlayOneShot(AudioManager.AvailableSounds.PlasmaDiamondDissolved);

			PlasmaBallEffectView plasmaBall = PrefabLoader.Create(_plasmaBallFx.asset, _board);
			float durationTillExplosion = plasmaBall.DurationUntilExplosion;
			float growingDuration = plasmaBall.GrowingDuration;
			CoroutineExtensions.RunCoroutine(SpawnPlasmaBall(item, plasmaBall, impactSize));

			// Example: growingDuration 0.3 and impactSize 2 give (0.3 - 0.15) / 2 = 0.075 s
			// between rings. impactSize must be above zero for a usable step.
			float steppingDuration = (growingDuration - growingDuration / impactSize) / impactSize;
			CoroutineExtensions.RunCoroutine(DestroyGemsByPattern(steppingDuration, item, plasmaBall));

			// DurationUntilExplosion equals the view's GrowingDuration, so the explosion follows
			// the end of the growing phase.
			yield return new UnityEngine.WaitForSeconds(durationTillExplosion);

			_events.ShakeBoard(ShakeDuration);
			// Any entity type other than "GoldDiamond" is reported as a plasma diamond.
			SpawnDiamondsSystem.DiamondTypes diamondType = item.type == "GoldDiamond"
									   ? SpawnDiamondsSystem.DiamondTypes.GoldDiamond
									   : SpawnDiamondsSystem.DiamondTypes.PlasmaDiamond;
			_events.DiamondDissolvedGems(diamondType, _dissolvedEntities.Count);

			if (scoreCalculator != null)
			{
				_scoreSystem.UpdateScore(_dissolvedEntities.Count, scoreCalculator);
			}

			_events.FreezeGame(false);
		}

		IEnumerator SpawnPlasmaBall(Entity item, PlasmaBallEffectView plasmaBall, int impactSize)
		{
			// Sets the ball's final scale in gems. Example: impactSize 2 gives 5, the diamond's
			// row plus two on each side. It is set before the view's Start reads it.
			plasmaBall.GemsDissolvedRowCount = 1 + impactSize * 2;
			plasmaBall.gameObject.transform.position = item.view.transform.position;
			// Ends when the sequence completes or CancelAnimation sets the finished flag. The null
			// check covers the view already being destroyed.
			yield return plasmaBall.WaitUntilAnimationHasFinished();
			if (plasmaBall != null)
				UnityEngine.Object.Destroy(plasmaBall.gameObject);
		}

		IEnumerator DestroyGemsByPattern(float steppingDuration, Entity diamond, PlasmaBallEffectView plasmaBall)
		{
			// -> 2 rows of gems will be destroyed outside of diamond plus the diamond itself
			for (int i = 0; i <= 2; i++)
			{
				// Rings run at distances 0, 1 and 2 whatever impactSize is. impactSize only sets
				// the step time and the ball scale.
				HashSet<Entity> destroyedGems = BoardAccessor.GetNeighbourGemsOfGemByDistance(_grid, diamond, i);
				Entity[] destroyedGemAsArray = new Entity[destroyedGems.Count];
				destroyedGems.CopyTo(destroyedGemAsArray);
				_dissolvedEntities.AddRange(destroyedGemAsArray);
				for (int a = 0; a < destroyedGemAsArray.Length; a++)
				{
					bool hasTriggeredBoost;
					// A gem whose boost fires is not hit directly. The first triggered boost
					// cancels the ball animation and ends all further rings. Gems later in that
					// ring are already in the dissolved list but are never hit.
					if (!_boostController.TriggerBoostOfGem(destroyedGemAsArray[a], out hasTriggeredBoost))
					{
						_hitEntity.HitPosition(destroyedGemAsArray[a]);
					}

					if (hasTriggeredBoost)
					{
						plasmaBall.CancelAnimation();
						yield break;
					}
				}

				yield return new UnityEngine.WaitForSeconds(steppingDuration);
			}
		}
	}
}
