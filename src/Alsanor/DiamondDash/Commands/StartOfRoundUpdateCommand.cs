/*
 * Starts a round. The player's lives and boosts are updated locally first, then the backend is
 * notified and its game state overwrites those values. Along the way it handles funnel tracking, a
 * lives-timer reset, tournament and boost tracking, and building the start-of-round call for the
 * chosen tournament mode. When the backend call was merged into another request or failed, the
 * command stops early: GameStateResponse is not refreshed and the interstitial ad refresh is
 * skipped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Alsanor.DiamondDash.Backend;
using Alsanor.DiamondDash.Backend.Calls;
using Alsanor.DiamondDash.Backend.Calls.GlobalTournament;
using Alsanor.DiamondDash.Backend.Calls.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.MainPlayer.Transactions;
using Alsanor.DiamondDash.Services;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Services.InterstitialAds;
using Alsanor.DiamondDash.TrackingCalls;

namespace Alsanor.DiamondDash.Commands
{
	public class StartOfRoundUpdateCommand : BaseAsyncCommand
	{
		public static bool IgnoreTrackingCalls;
		public BaseStartOfRoundCall.GameStateResponse GameStateResponse;

		[Inject] private IMainPlayer                         _mainPlayer;
		[Inject] private IBackend                            _backend;
		[Inject] private WeeklyTournamentModel               _wtModel;
		[Inject] private GlobalTournamentModel               _gtModel;
		[Inject] private TeamBattleModel                     _tbModel;
		[Inject] private TournamentTracking                  _tournamentTracking;
		[Inject] private GameFeatures                        _gameFeatures;
	    [Inject] private IFunnelTracking                     _funnelTracking;

		public Coroutine ExecuteAsync(TournamentMode tournamentMode, List<BoostType> enabledBoosts)
		{
			return StartCoroutine(Run(tournamentMode, enabledBoosts));
		}

		private IEnumerator Run(TournamentMode tournamentMode, List<BoostType> enabledBoosts)
		{
			// Lives are subtracted only once the LifeConsumption feature is unlocked. Team battles
			// ignore this value when the call is built.
			var shouldSubtractLives = _gameFeatures.IsUnlocked(GameFeature.LifeConsumption);
            // Funnel tracking covers only players at level 15 or lower.
            if (_mainPlayer.Level <= 15)
			{			
			    _funnelTracking.TrackStartRound();
			}
			
			//Lives timer starting when user has 5 lives
			ResetLivesTimerInBackend();
			
			//UpdateMainplayer, the backend's gamestate will replace these values
			_mainPlayer.ExecuteTransaction(new StartOfRoundTransaction(enabledBoosts, shouldSubtractLives));
			// The round is counted for the tournament before the backend answers, so it is counted
			// even if the request fails.
			_tournamentTracking.IncrementRoundsPlayed(tournamentMode);

			if (!TrackingCallUtils.IgnoreForAutomatedTesting)
			{
				// Track runs after the local transaction. For a mode outside the three handled
				// ones it throws at this point, after lives and boosts were already changed
				// locally.
				Track(tournamentMode, enabledBoosts);
			}

			
			var startOfRoundCall = BuildStartOfRoundCall(tournamentMode, enabledBoosts, shouldSubtractLives);

			yield return _backend.Request(startOfRoundCall);

			// A merged call has no response of its own. The player state is then updated from the
			// merge response instead (see MergeBackendCallsCommand).
			if (startOfRoundCall.Response.WasMerged)
			{
				yield break;
			}

			if (startOfRoundCall.IsError)
			{
				yield break;
			}

			GameStateResponse = startOfRoundCall.ParseResponse();
			if (GameStateResponse != null)
			{
				UpdateMainPlayer(GameStateResponse);
			}

			CommandFactory.Get<RefreshInterstitialAdCommand>().Execute();
		}

		private void ResetLivesTimerInBackend()
		{
			// This only happens when lives equal the regeneration maximum, because the
			// regeneration timer presumably starts once a life is spent from a full stock. The
			// GetLivesCommand coroutine is started and not waited on.
			if (_mainPlayer.Lives.Amount == DdConfiguration.Menu.Shop.MaxLivesForRegeneration)
			{
				//Lives timer should be reseted
				CommandFactory.Get<GetLivesCommand>().ExecuteAsync(0);
			}
		}	
		
		private BaseStartOfRoundCall BuildStartOfRoundCall(TournamentMode tournamentMode, List<BoostType> enabledBoosts, bool shouldSubtractLives)
		{
			switch (tournamentMode)
			{
				case TournamentMode.Weekly:
					return new WeeklyTournamentStartOfRoundCall(enabledBoosts, shouldSubtractLives);
				case TournamentMode.TeamBattle:
					// Team battles use the weekly call and always request life subtraction. The
					// global tournament call does not take the flag.
					return new WeeklyTournamentStartOfRoundCall(enabledBoosts, true);
				case TournamentMode.GlobalTournament:
					return new GlobalTournamentStartOfRoundCall(enabledBoosts);
				default:
					throw new ArgumentOutOfRangeException("tournamentMode");
			}
		}
		
		private void UpdateMainPlayer(BaseStartOfRoundCall.GameStateResponse response)
		{
			// Only lives and boost counts are copied. Level, currency and highscores stay as they
			// are locally.
			var data = new UpdateFromGameStateTransaction.GameState
			{
				Lives             = response.Lives,
				BombBoosts        = response.BombBoosts,
				TimeBoosts        = response.TimeBoosts,
				ColorSplashBoosts = response.ColorBoosts,
				BlackHoleBoosts   = response.BlackHoleBoosts,
				SuperCubeBoosts   = response.SuperCubeBoosts
			};
			_mainPlayer.ExecuteTransaction(new UpdateFromGameStateTransaction(data, "EoR Backend Response"));
		}

		private void Track(TournamentMode tournamentMode, List<BoostType> enabledBoosts)
		{
			switch (tournamentMode)
			{
				case TournamentMode.Weekly:
					CommandFactory.Get<WtSendTournamentTrackingCalls>().SendSoR();
					break;
				case TournamentMode.GlobalTournament:
					CommandFactory.Get<GtSendTournamentTrackingCalls>().SendSoR();
					break;
				case TournamentMode.TeamBattle:
					CommandFactory.Get<TbSendTournamentTrackingCalls>().SendSoR();
					break;
				default:
					throw new ArgumentOutOfRangeException("tournamentMode", tournamentMode, null);
			}
			
			// Each enabled boost is recorded twice, once in tournament tracking and once in the
			// global boost usage call, using its Base value.
			foreach (var boostType in enabledBoosts)
			{
				_tournamentTracking.AddSpentBoost(boostType.Base, tournamentMode);
				TrackingCalls.TrackingCalls.TrackBoostUsage(boostType.Base);
			}
		}
	}
}
