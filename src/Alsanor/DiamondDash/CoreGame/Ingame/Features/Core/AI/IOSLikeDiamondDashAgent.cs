/*
 * Plays the game automatically when the Robot cheat is enabled. A delay whose listener injects a
 * touch and then restarts itself makes the agent tap every 0.15 s while the round is playing. It
 * aims at a diamond if one is available, else at a spawned boost or a random gem group, converted
 * to screen space. A marker object tagged MrDot is moved to each tap when present.
 */
using System.Collections.Generic;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.Cheats;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Object = UnityEngine.Object;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.AI
{
	public class IOSLikeDiamondDashAgent : Feature
	{
		private const float DelayTillNextAction = 0.15f;

		[Inject] private Grid _grid;
		[Inject] private Round _round;
		[Inject] private GemSystem _gemSystem;
		[Inject] private BoostSystem _boostSystem;

		[Inject] private Events _events;

		private Vector3 _movingAreaStart;
		private Vector3 _movingAreaEnd;

		private Random _random;

		private GameObject _mrDot;

		private bool _isRunning;

		private DelayHandler _delay;

		/// <summary>
		/// The delay exists only with the cheat on, and every use of it sits behind the same cheat
		/// check.
		/// </summary>
		public IOSLikeDiamondDashAgent()
		{
			if (Cheating.IsEnabled(Cheating.Cheat.Robot))
			{
				_delay = new DelayHandler();
				_delay.SetListener(delegate
				{
					MakeAMove();
					_delay.StartDelay(DelayTillNextAction);
				});
			}
		}

		protected Random Random
		{
			get
			{
				if (_random == null)
				{
					_random = new Random();
				}

				return _random;
			}
		}

		public void OnEntitiesSettled()
		{
			if (Cheating.IsEnabled(Cheating.Cheat.Robot))
			{
				InitAgent();
			}
		}

		public void OnPreGameUpdate()
		{
			// Because the delay is ticked only here, no taps happen before InitAgent succeeds or
			// while the round is not playing.
			if (Cheating.IsEnabled(Cheating.Cheat.Robot) && _isRunning && _round.playing)
			{
				_delay.Update();
			}
		}

		void InitAgent()
		{
			Debug.Log("Init agent!");

			_mrDot = GameObject.FindGameObjectWithTag("MrDot");
			if (_mrDot == null)
			{
				Debug.LogWarning("Didn't found the MrDot object within the scene! No click visualization possible!");
			}

			// Both corner cells, (0,0) and (x−1, y−2), must hold entities or the agent silently
			// never starts. Each successful call restarts the delay.
			var firstEntity = _grid.GetItem(0, 0);
			if (firstEntity == null)
			{
				return;
			}

			var secondEntity = _grid.GetItem(_grid.size.x - 1, _grid.size.y - 2);
			if (secondEntity == null)
			{
				return;
			}

			_delay.StartDelay(DelayTillNextAction);
			_isRunning = true;
		}

		Vector2 GetRandomGroupPosition()
		{
			Dictionary<string, GemGroup> gemGroups = _gemSystem.GetOrCreateGemGroups(_events.RemovedGemGroup,
				_events.AlteredGemGroup);

			var availableGemGroups = new List<string>(gemGroups.Keys);

			List<Entity> availableDiamonds = BoardAccessor.GetAvailableDiamondEntities(_grid);
			// Diamonds take priority over every gem group.
			if (availableDiamonds.Count > 0)
			{
				var firstDiamond = availableDiamonds[0];

				if (firstDiamond.HasView())
				{
					Vector3 worldPos = firstDiamond.view.transform.position;
					Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPos);

					return screenPoint;
				}
			}

			if (availableGemGroups.Count > 0)
			{
				var randomGemGroupKey = availableGemGroups[Random.Range(0, gemGroups.Count)];

				var boostIdKeys = _boostSystem.SpawnedBoosts.Keys;
				// Any spawned boost overrides the random pick with the first boost key. If that
				// key is not a gem group key, TryGetValue fails and the method returns
				// Vector2.zero.
				if (boostIdKeys.Count > 0)
				{
					randomGemGroupKey = new List<string>(boostIdKeys)[0];
				}

				GemGroup randomGemGroup;
				if (gemGroups.TryGetValue(randomGemGroupKey, out randomGemGroup))
				{
					Entity firstEntity = randomGemGroup.Items[0];

					if (firstEntity.HasView())
					{
						Vector3 worldPos = firstEntity.view.transform.position;
						Vector3 screenPoint = Camera.main.WorldToScreenPoint(worldPos);

						return screenPoint;
					}
				}
			}

			// A zero result makes the tap land at the screen origin.
			return Vector2.zero;
		}

		void MakeAMove()
		{
			Debug.Log("Agent makes a move!");

			Vector2 point = GetRandomGroupPosition();

			if (_mrDot != null)
			{
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(point);
				worldPos.z = 0;
				_mrDot.transform.position = worldPos;
			}

			// The tap is queued into TouchInput.touches as a TouchItem at that screen point.
			TouchInput.touches.Add(new TouchItem {position = point});
		}
	}
}
