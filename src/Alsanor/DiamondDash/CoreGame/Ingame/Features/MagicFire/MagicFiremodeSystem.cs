/*
 * Counts how quickly the player clears gem groups and switches a timed fire mode on and off, for
 * levels whose extra config enables it. Valid groups and diamonds go to HandleClick, which counts
 * clicks made within a level-dependent interval; reaching the configured count calls
 * StartMagicFireMode. While the mode is active, OnPostGameUpdate advances the running time. It
 * stops the mode after the maximum duration or after too long without a click, unless the level is
 * endless; quick repeated wrong clicks can also stop it. Each stop raises the fire level, and
 * FireLevelHelper then reloads its intervals from configuration. OnLevelInitialized must run
 * first, because it sets availability and loads the level-0 intervals.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Alsanor.DiamondDash.CoreGame.Ingame.Boosts;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Core.Flow;
using Alsanor.DiamondDash.CoreGame.Ingame.Firemode;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.Foundation;
using PuzzleCore;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.MagicFire
{
	// ReSharper disable once ClassNeverInstantiated.Global
	public class MagicFiremodeSystem : Feature
	{
		/// <summary>
		/// Only whether this key is present in the level's additional config matters; its value is
		/// not read here.
		/// </summary>
		public const string MagicFireModeAvailableKey = "FireModeAvailable";
		public const string EndlessMagicFireModeKey = "EndlessMagicFire";

		[Inject] private MagicFireBorderView _magicFireBorderView;
		[Inject] private Round _round;
		[Inject] private DiamondDashFlow _flow;
		[Inject] private Grid _grid;
		[Inject] private Events _events;
		[Inject] private Pool _pool;
		[Inject] private BoostSystem _boostSystem;

		private readonly FireLevelHelper _fireLevelHelper = new FireLevelHelper();

		private int _numberOfClicks;
		private int _numberOfWrongClicks;
		/// <summary>
		/// Wrong-click and dissolve times use Engine.time, but the last fire-mode click is stored
		/// on the _fireModeRunningTime clock and can only be compared with that value.
		/// </summary>
		private float? _lastWrongClickTime;
		private float? _lastGemGroupDissolveTime;
		private float? _lastClickInFireModeTime;
		private float _fireModeRunningTime;
		/// <summary>
		/// Help time from the boost in the previously processed group; it applies to the next
		/// click, not to the click that spawned the boost.
		/// </summary>
		private float _boostHelpTime;
		public bool IsAvailable { get; private set; }
		public bool EndlessFireMode { get; private set; }
		public bool IsActive { get; private set; }

		public float FireModeRunningTime
		{
			get { return _fireModeRunningTime; }
		}
		
		public float MaxDuration
		{
			get { return DdConfiguration.InGame.MagicFireConfigs.MaxFireDuration; }
		}
		
		public float MaxWrongClicksDuringFiremodeAllowed
		{
			get { return DdConfiguration.InGame.MagicFireConfigs.MaxWrongClicksDuringFireModeAllowed; }
		}
		
		public float MaxWrongClicksAllowed
		{
			get { return DdConfiguration.InGame.MagicFireConfigs.MaxWrongClicksAllowed; }
		}

		public float WrongClicksTimeBetween
		{
			get { return DdConfiguration.InGame.MagicFireConfigs.WrongClicksTimeBetween; }
		}

		public int ClicksToReachFireMode
		{
			get { return DdConfiguration.InGame.MagicFireConfigs.ClicksToReachFireMode; }
		}

		public float MagicFireShakeBorderDuration
		{
			get { return DdConfiguration.InGame.MagicFireConfigs.BorderShakeDuration; }
		}

		/// <summary>
		/// Setting FireLevel goes through its setter, so this also reloads the level-0 intervals.
		/// </summary>
		public void ResetOnGameStart()
		{
			_numberOfClicks = 0;
			_numberOfWrongClicks = 0;
			_fireLevelHelper.FireLevel = 0;
		}

		public void OnLevelInitialized()
		{
			if (_round.currentLevel.additionalConfig != null)
			{
				IsAvailable = _round.currentLevel.additionalConfig.ContainsKey(MagicFireModeAvailableKey);
				EndlessFireMode = _round.currentLevel.additionalConfig.ContainsKey(EndlessMagicFireModeKey);
			}
			else
			{
				IsAvailable = false;
				EndlessFireMode = false;
			}

			if (IsAvailable && _magicFireBorderView != null)
			{
				_magicFireBorderView.Init();
			}

			IsActive = false;

			ResetOnGameStart();
		}

		public void OnPostGameUpdate()
		{
			if (!IsAvailable)
			{
				return;
			}

			if (!_flow.Playing)
			{
				return;
			}

			if (IsActive)
			{
				_fireModeRunningTime += Engine.deltaTime;
				if (_fireModeRunningTime > MaxDuration && !EndlessFireMode)
				{
					StopMagicFireMode();
				}

				//when the player doesn't click for a given period during the fire mode
				if (_fireModeRunningTime > _fireLevelHelper.MinDuration)
				{
					// With no click since the mode started, _lastClickInFireModeTime is null and
					// the lifted subtraction gives null, so idling cannot stop the mode. Example:
					// MinDuration 2, FireClickInterval 1, last click at 2.5, running time 3.6: the
					// gap of 1.1 exceeds 1, so the mode stops.
					float? timeGoneSinceLastclick = _fireModeRunningTime - _lastClickInFireModeTime;

					if (timeGoneSinceLastclick != null && timeGoneSinceLastclick.Value > _fireLevelHelper.FireClickInterval && !EndlessFireMode)
					{
						StopMagicFireMode();
					}
				}
			}
		}

		public void OnGamePauseStateChanged(bool paused)
		{
			if (!IsAvailable)
			{
				return;
			}

			if (IsActive)
			{
				_magicFireBorderView.PauseFireMode(paused);
			}
		}

		public void OnGameRestarted()
		{
			if (!IsAvailable)
			{
				return;
			}

			if (IsActive)
			{
				// Stopping raises FireLevel, and ResetOnGameStart then sets it back to 0, so the
				// restarted game begins at level 0.
				StopMagicFireMode();
			}

			ResetOnGameStart();
		}

		public void OnGameHasFinished()
		{
			if (!IsAvailable)
			{
				return;
			}

			if (IsActive)
			{
				StopMagicFireMode();
			}
		}

		public void OnProcessValidGemGroup(Entity item, GemGroup group, HashSet<Entity> additionalGems)
		{
			if (!IsAvailable)
			{
				return;
			}

			bool hasBoostInGemGroup = _boostSystem.HasAnySpawnedBoost(group);

			if (IsActive)
			{
				HandleClickInFireMode();
				// The previous group's boost help time is taken off the running time, which delays
				// both the max-duration stop and the idle stop.
				_fireModeRunningTime -= _boostHelpTime;
			}
			else
			{
				// Outside fire mode, the same help time widens the in-a-row window; groups
				// carrying a spawned boost get no click sound.
				HandleClick(_boostHelpTime, !hasBoostInGemGroup);
			}
			
			float nextBoostHelpTime = 0f;
			if (hasBoostInGemGroup)
			{
				// The help time is looked up by the boost's base type; a type missing from the
				// config gives 0.
				SpawnItem boostItem = _boostSystem.SpawnedBoosts[group.Id];
				if (DdConfiguration.InGame.MagicFireConfigs.BoostHelpTime.ContainsKey(boostItem.Boost.Type.Base))
				{
					nextBoostHelpTime = DdConfiguration.InGame.MagicFireConfigs.BoostHelpTime[(boostItem.Boost.Type.Base)];
				}
			}

			_boostHelpTime = nextBoostHelpTime;
		}

		public void OnProcessDiamond(Entity diamond)
		{
			if (!IsAvailable)
			{
				return;
			}

			if (IsActive)
			{
				HandleClickInFireMode();
			}
			else
			{
				HandleClick(0, false, true);
			}
		}

		public void OnProcessInvalidGemGroup(Entity item, GemGroup group)
		{
			if (!IsAvailable)
			{
				return;
			}

			var lastClickInSeconds = 0f;
			// With no earlier wrong click the gap is 0, which counts as quick. Example with
			// WrongClicksTimeBetween 1 and MaxWrongClicksAllowed 3: wrong clicks at 10.0, 10.4 and
			// 10.8 give counts 1, 2 and 3, and the third clears both counters. A later wrong click
			// after a gap of 1 second or more sets the count to 0 without counting itself.
			if (_lastWrongClickTime.HasValue)
			{
				lastClickInSeconds = Engine.time - _lastWrongClickTime.Value;
			}

			_lastWrongClickTime = Engine.time;

			if (lastClickInSeconds < WrongClicksTimeBetween)
			{
				_numberOfWrongClicks++;
				if (IsActive)
				{
					if (_numberOfWrongClicks >= MaxWrongClicksDuringFiremodeAllowed)
					{
						StopMagicFireMode();
					}
				}
				else
				{
					if (_numberOfWrongClicks >= MaxWrongClicksAllowed)
					{
						_numberOfClicks = 0;
						_numberOfWrongClicks = 0;
					}
				}
			}
			else
			{
				_numberOfWrongClicks = 0;
			}
		}

		[Conditional("UNITY_EDITOR")]
		public void StartMagicFireModeFromEditor()
		{
			StartMagicFireMode();
		}

		public void StartMagicFireMode()
		{
			_magicFireBorderView.StartFireMode();
			IsActive = true;
			_fireModeRunningTime = 0;
			// Clearing this keeps the idle stop off until the first click in fire mode.
			_lastClickInFireModeTime = null;
			_events.MagicFireModeStarted();
		}

		public void StopMagicFireMode()
		{
			_magicFireBorderView.StopFireMode();
			_fireLevelHelper.FireLevel++;
			_numberOfClicks = 0;
			IsActive = false;
			// The event receives the running time before it is cleared, so these two lines must
			// keep their order; the raised FireLevel gives the next fire mode the following
			// level's intervals.
			_events.MagicFireModeEnded(_fireModeRunningTime);
			_fireModeRunningTime = 0;
		}

		private static readonly WaitForSeconds gemClickSecondsDelay = new WaitForSeconds(0.5f);

		private IEnumerator PlayGemClickSoundDelayed()
		{
			yield return gemClickSecondsDelay;
			// _numberOfClicks is read after the delay, so it also includes clicks made during that
			// half second.
			AudioManager.PlayGemClickInARowOneShot(_numberOfClicks);
		}
		
		private void HandleClick(float boostHelptime, bool isNormalGroup, bool isDiamondEntity = false)
		{
			if (_lastGemGroupDissolveTime != null)
			{
				float lastClick = _lastGemGroupDissolveTime.Value;
				float lastClickInSeconds = Engine.time - lastClick;
				// Example: ClickInterval 1, no help time, ClicksToReachFireMode 5: six groups each
				// under 1 second apart give counts 0 through 5, and the sixth click starts fire
				// mode. The first click ever, or the first after a gap, counts as 0.
				bool isInARow = lastClickInSeconds < (_fireLevelHelper.ClickInterval + boostHelptime);
				if (isInARow)
				{
					_numberOfClicks++;
				}
				else
				{
					_numberOfClicks = 0;
				}
			}
			else
			{
				_numberOfClicks = 0;
			}

			_lastGemGroupDissolveTime = Engine.time;

			if (_numberOfClicks >= ClicksToReachFireMode)
			{
				StartMagicFireMode();
			}
			
			if (isNormalGroup)
			{
				if (isDiamondEntity)
				{
					PlayGemClickSoundDelayed().RunCoroutine();
				}
				else
				{
					AudioManager.PlayGemClickInARowOneShot(_numberOfClicks);
				}
			}

		}

		private void HandleClickInFireMode()
		{
			// The click is stored on the running-time clock that OnPostGameUpdate compares
			// against.
			_lastClickInFireModeTime = _fireModeRunningTime;
			_events.ShakeBoard(MagicFireShakeBorderDuration);
			AudioManager.PlayOneShot(AudioManager.AvailableSounds.FiremodeGemDissolve);
			AudioManager.PlayGemClickInARowOneShot(AudioManager.GemClickSoundsInARowLength());
		}

		private class FireLevelHelper
		{
			private int _fireLevel;
			public int FireLevel
			{
				get { return _fireLevel; }
				set
				{
					_fireLevel = value;
					UpdateValuesByFireLevel();
				}
			}

			public float ClickInterval { get; private set; }
			public float FireClickInterval { get; private set; }
			public float MinDuration { get; private set; }

			private void UpdateValuesByFireLevel()
			{
				// At or above the configured level count the arrays are not indexed, and the last
				// loaded values stay in effect.
				if (FireLevel >= DdConfiguration.InGame.MagicFireConfigs.MaxFiremodeLevels)
				{
					return;
				}

				ClickInterval = DdConfiguration.InGame.MagicFireConfigs.ClickIntervalsByLevel[_fireLevel];
				FireClickInterval = DdConfiguration.InGame.MagicFireConfigs.FireClickIntervalsByLevel[_fireLevel];
				MinDuration = DdConfiguration.InGame.MagicFireConfigs.MinDurationsByLevel[_fireLevel];
			}
		}
	}
}
