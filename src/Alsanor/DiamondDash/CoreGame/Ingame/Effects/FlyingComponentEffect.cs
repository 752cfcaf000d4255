/*
 * Moves a sprite from its current position to a destination with DOTween after a delay, then calls
 * the finished handler and destroys or deactivates itself. The destination is the board's upper or
 * lower centre, derived from the current level size, or TargetPosition set through Init. Unless
 * world space is chosen, it is treated as board-local and mapped through the board's position and
 * scale. Run starts the move without waiting, RunAsync lets a coroutine wait for it, and Start
 * runs it when _autoStart is set.
 */
using System;
using System.Collections;
using DG.Tweening;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
	[RequireComponent(typeof(SpriteRenderer))]
	public class FlyingComponentEffect : View
	{
	    enum TargetPositionType
	    {
	         UpperBoardCenter
	        ,LowerBoardCenter
	        ,AssignedTargetPosition
	    }

	    [SerializeField] GameObject _target;
		[SerializeField] float      _delay;
		[SerializeField] float      _duration;
	    [SerializeField] TargetPositionType _direction;
		[SerializeField] bool       _placeInWorldSpace;
		[SerializeField] bool       _autoStart;
		[SerializeField] bool       _autoDestroy;
		[SerializeField] bool       _autoInactive;

		[Inject] BoardView _boardView;
		[Inject] Round     _round;

		public Action<GameObject, FlyingComponentEffect> OnEffectFinishedHandler { get; set; }
		public Vector2 TargetPosition { get; set; }
		/// <summary>
		/// Activates the object so an inactive pooled instance can move. TargetPosition only
		/// matters for AssignedTargetPosition.
		/// </summary>
		public void Init(Vector3 fromPosition, Vector3 targetPosition)
		{
			gameObject.SetActive(true);

			transform.position = fromPosition;
			TargetPosition = targetPosition;
		}

		SpriteRenderer _renderer;
		Sequence _sequence;

		void Start()
		{
			if (_autoStart)
			{
				// Skips the automatic run if Run or RunAsync already started a sequence that is
				// still playing.
				if (_sequence == null || !_sequence.IsPlaying())
				{
					Run();
				}
			}
		}

		void Awake()
		{
			base.Awake();

			_renderer = GetComponent<SpriteRenderer>();
		}

		void Reset()
		{
			_delay = 0;
			_duration = 2;
		}

		public IEnumerator RunAsync()
		{
			_sequence = DOTween.Sequence();
			// The destination is computed when the sequence is built, so later changes to
			// TargetPosition or the board transform do not redirect the move.
			yield return _sequence.AppendInterval(_delay).Append(gameObject.transform.DOMove(CalculateDestination(), _duration)).OnComplete(() =>
			{
				if (OnEffectFinishedHandler != null)
				{
					OnEffectFinishedHandler(gameObject, this);
				}

				// When both flags are set, destroying wins over deactivating.
				if (_autoDestroy)
				{
					GameObject.Destroy(gameObject);
				}
				else if (_autoInactive)
				{
					gameObject.SetActive(false);
				}
			}).WaitForCompletion();
		}

		public void Run()
		{
			_sequence = DOTween.Sequence()
				.AppendInterval(_delay)
				.Append(gameObject.transform.DOMove(CalculateDestination(), _duration))
				.OnComplete(() =>
				{
					if (OnEffectFinishedHandler != null)
					{
						OnEffectFinishedHandler(gameObject, this);
					}

					if (_autoDestroy)
					{
						GameObject.Destroy(gameObject);
					}
					else if (_autoInactive)
					{
						gameObject.SetActive(false);
					}
				});
		}

	    Vector3 CalculateDestination()
	    {
            Vector3 target;
	        if (_direction == TargetPositionType.UpperBoardCenter)
	        {
		        // Upper centre is half the level width at the level height; lower centre is one
		        // unit below row zero.
		        target = new Vector3(_round.currentLevel.size.x * .5f, _round.currentLevel.size.y);
            }
            else if (_direction == TargetPositionType.LowerBoardCenter)
            {
                target = new Vector3(_round.currentLevel.size.x * .5f, -1);
            }
            else
	        {
		        target = TargetPosition;
	        }

	        if (!_placeInWorldSpace)
	        {
		        // Example: board at (1,2,0) with scale 0.5 and an 8x10 level. The upper-centre
		        // target (4,10,0) becomes (1+2, 2+5, 0) = (3,7,0).
		        target = _boardView.gameObject.transform.position + Vector3.Scale(target, _boardView.gameObject.transform.localScale);
	        } 

		    return target;
	    }
	}
}
