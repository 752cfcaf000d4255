/*
 * Plays automatically, with no cheat check. Once the board settles, it takes the screen positions
 * of cells (0,0) and (x−1, y−2) as the corners of a rectangle. Every 0.3 s while the round is
 * playing it taps a random point inside that rectangle, moving the MrDot marker there if one
 * exists.
 */
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.AI
{
	public class SimpleDiamondDashAgent : Feature
	{
		private const float DelayTillNextAction = 0.3f;

		[Inject] private Grid _grid;
		[Inject] private Round _round;

		private Vector3 _movingAreaStart;
		private Vector3 _movingAreaEnd;

		private Random _random;

		private GameObject _mrDot;

		private bool _isRunning;

		private DelayHandler _delay;

		public SimpleDiamondDashAgent()
		{
			_delay = new DelayHandler();
			_delay.SetListener(delegate
			{
				MakeAMove();
				_delay.StartDelay(DelayTillNextAction);
			});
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
			InitAgent();
		}

		public void OnPreGameUpdate()
		{
			if (_isRunning && _round.playing)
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

			// If either corner cell is empty, an error is logged and the agent never starts,
			// because _isRunning stays false.
			var firstEntity = _grid.GetItem(0, 0);
			if (firstEntity == null)
			{
				Debug.LogError("didn't found the gem in the lower left corner!");
				return;
			}

			_movingAreaStart = Camera.main.WorldToScreenPoint(firstEntity.view.transform.position);

			var secondEntity = _grid.GetItem(_grid.size.x - 1, _grid.size.y - 2);
			if (secondEntity == null)
			{
				Debug.LogError("didn't found the gem in the upper right corner!");
				return;
			}

			_movingAreaEnd = Camera.main.WorldToScreenPoint(secondEntity.view.transform.position);

			_delay.StartDelay(DelayTillNextAction);
			_isRunning = true;
		}

		Vector2 GetRandomPosition()
		{
			// Each axis is drawn separately between the two corners' screen coordinates, so taps
			// cover the rectangle spanned by the corner gems' centres.
			return new Vector2(Random.Range(_movingAreaStart.x, _movingAreaEnd.x),
				Random.Range(_movingAreaStart.y, _movingAreaEnd.y));
		}

		void MakeAMove()
		{
			Debug.Log("Agent makes a move!");

			Vector2 point = GetRandomPosition();

			if (_mrDot != null)
			{
				Vector3 worldPos = Camera.main.ScreenToWorldPoint(point);
				// The marker is set to z = 0 after being converted back from screen space.
				worldPos.z = 0;
				_mrDot.transform.position = worldPos;
			}

			TouchInput.touches.Add(new TouchItem {position = point});
		}
	}
}
