/*
 * Keeps counters for each tournament mode: rounds played, gold and coins spent per round and per
 * tournament, and boosts spent. All of them live in one snapshot persisted under a single prefs
 * key. Initialize must run before any other member, since every member reads the loaded snapshot.
 * Each add method updates the counters and saves the whole snapshot straight away. ResetAll
 * replaces the snapshot with an empty one and saves it. While
 * TrackingCallUtils.IgnoreForAutomatedTesting is set, the add methods do nothing and the getters
 * report zeros.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using static Alsanor.DiamondDash.CoreGame.Models.BoostType;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Services.GameTracking;
using Alsanor.DiamondDash.Utils;
using Alsanor.DiamondDash.Utils.Extensions;

namespace Alsanor.DiamondDash.TrackingCalls
{
  public class TournamentTracking
  {
    private const string PlayerPrefsKey = "TournamentTrackingPlayerPrefs";

    /// <summary>
    /// With field serialization, the readonly dictionaries are written and read as the whole
    /// persisted state.
    /// </summary>
    [JsonObject(MemberSerialization.Fields)]
    private class CachedData : CommonSerializer<CachedData>
    {
      public readonly Dictionary<TournamentMode, int> RoundsPlayed = new Dictionary<TournamentMode, int>();
      public readonly Dictionary<TournamentMode, int> SpentGoldRound = new Dictionary<TournamentMode, int>();
      public readonly Dictionary<TournamentMode, int> SpentCoinsRound = new Dictionary<TournamentMode, int>();
      public readonly Dictionary<TournamentMode, int> SpentGoldTournament = new Dictionary<TournamentMode, int>();
      public readonly Dictionary<TournamentMode, int> SpentCoinsTournament = new Dictionary<TournamentMode, int>();
      public readonly Dictionary<TournamentMode, Dictionary<BaseType, int>> BoostsSpentTournament = new Dictionary<TournamentMode, Dictionary<BaseType, int>>();
    }

    // Instance fields

    private CachedData _cachedData;

    public void Initialize()
    {
      // Loads the snapshot stored under the key, or creates a new one.
      _cachedData = CommonSerializer<CachedData>.LoadOrCreate(PlayerPrefsKey, 1, null);
    }

    public void AddSpentBoost(BaseType boostBaseType, TournamentMode tournamentMode)
    {
      if (TrackingCallUtils.IgnoreForAutomatedTesting) return;

      // A first boost for a mode creates the full five-key dictionary. Readers that index all five
      // types then never miss a key.
      if (!_cachedData.BoostsSpentTournament.ContainsKey(tournamentMode))
      {
        _cachedData.BoostsSpentTournament[tournamentMode] = CreateBoostsEmptyDictionary();
      }

      _cachedData.BoostsSpentTournament[tournamentMode].AddDeltaFromZero(boostBaseType, 1);
      Save();
    }

    public void AddSpentCurrency(ResourceType currency, TournamentMode tournamentMode, int amount)
    {
      if (TrackingCallUtils.IgnoreForAutomatedTesting) return;

      // Only Gold and Coins are counted. Any other currency records nothing but still triggers a
      // save.
      if (currency == ResourceType.Gold)
      {
        // Every gold spend goes into both the per-round total and the per-tournament total.
        _cachedData.SpentGoldRound.AddDeltaFromZero(tournamentMode, amount);
        _cachedData.SpentGoldTournament.AddDeltaFromZero(tournamentMode, amount);
      }

      if (currency == ResourceType.Coins)
      {
        _cachedData.SpentCoinsRound.AddDeltaFromZero(tournamentMode, amount);
        _cachedData.SpentCoinsTournament.AddDeltaFromZero(tournamentMode, amount);
      }

      Save();
    }

    public Dictionary<BaseType, int> GetSpentBoostsTournament(TournamentMode tournamentMode)
    {
      if (TrackingCallUtils.IgnoreForAutomatedTesting) return CreateBoostsEmptyDictionary();

      if (!_cachedData.BoostsSpentTournament.ContainsKey(tournamentMode))
      {
        return CreateBoostsEmptyDictionary();
      }

      // Returns the stored dictionary itself. A caller that changes it changes the tracked counts.
      return _cachedData.BoostsSpentTournament[tournamentMode];
    }

    public int GetSpentCurrencyRound(ResourceType currency, TournamentMode tournamentMode)
    {
      if (TrackingCallUtils.IgnoreForAutomatedTesting) return 0;

      // Any currency other than Gold reads the coin totals.
      var dictionary = currency == ResourceType.Gold ? _cachedData.SpentGoldRound : _cachedData.SpentCoinsRound;
      if (!dictionary.ContainsKey(tournamentMode))
      {
        return 0;
      }

      return dictionary[tournamentMode];
    }

    public int GetSpentCurrencyTournament(ResourceType currency, TournamentMode tournamentMode)
    {
      if (TrackingCallUtils.IgnoreForAutomatedTesting) return 0;

      var dictionary = currency == ResourceType.Gold ? _cachedData.SpentGoldTournament : _cachedData.SpentCoinsTournament;
      if (!dictionary.ContainsKey(tournamentMode))
      {
        return 0;
      }

      return dictionary[tournamentMode];
    }

    /// <summary>
    /// After the reset every getter reports 0, and the boost getter returns a fresh zeroed
    /// dictionary.
    /// </summary>
    public void ResetAll()
    {
      // Resets memory and the stored copy.
      _cachedData = new CachedData();
      Save();
    }

    public int GetRoundsPlayed(TournamentMode tournamentMode)
    {
      if (TrackingCallUtils.IgnoreForAutomatedTesting) return 0;

      return _cachedData.RoundsPlayed.ContainsKey(tournamentMode) ? _cachedData.RoundsPlayed[tournamentMode] : 0;
    }

    public void IncrementRoundsPlayed(TournamentMode tournamentMode)
    {
      if (TrackingCallUtils.IgnoreForAutomatedTesting) return;

      // Each call counts one round for the mode and saves at once.
      _cachedData.RoundsPlayed.AddDeltaFromZero(tournamentMode, 1);
      Save();
    }

    private void Save()
    {
      _cachedData.Save(PlayerPrefsKey);
    }
    
    /// <summary>
    /// Every boost type that the tracking payloads read starts at 0. Callers can index all five
    /// types without a key check.
    /// </summary>
    private static Dictionary<BaseType, int> CreateBoostsEmptyDictionary()
    {
      return new Dictionary<BaseType, int>
      {
          { BaseType.MysticBomb, 0 },
          { BaseType.TimeBonus, 0},
          { BaseType.ColorSplash,0},
          { BaseType.BlackHole, 0},
          { BaseType.SuperCube, 0}
      };
    }
  }
}
