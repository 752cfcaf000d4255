/*
 * Keeps the fixed order of tournament modes for previous and next navigation, and reports which
 * tournament scene root is currently open. Initialize must run before either navigation call,
 * because it builds the entry list those calls index into.
 */
using System.Collections.Generic;
using System.Linq;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.GlobalTournament;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.WeeklyTournament;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments
{
    public class TournamentNavigation
    {
        [Inject] private WeeklyTournamentModel _wtModel;
        [Inject] private GlobalTournamentModel _gtModel;
        [Inject] private TeamBattleModel _tbModel;
        
        private List<Entry> _entries;

        public void Initialize()
        {
            // Order used for navigation: Weekly at index 0, TeamBattle at 1, GlobalTournament at
            // 2.
            _entries = new List<Entry>
            {
                new Entry(TournamentMode.Weekly, _wtModel),
                new Entry(TournamentMode.TeamBattle, _tbModel),
                new Entry(TournamentMode.GlobalTournament, _gtModel)
            };
        }

        /// <summary>
        /// Scene roots are checked in a fixed order, and the first one present wins. Returns null
        /// when no tournament scene is open.
        /// </summary>
        public TournamentMode? GetCurrentTournamentMode()
        {
            if (SceneRoot.HasInstance<WeeklyTournamentRoot>())
            {
                return TournamentMode.Weekly;
            }
            if (SceneRoot.HasInstance<TeamBattleRoot>())
            {
                return TournamentMode.TeamBattle;
            }
            if (SceneRoot.HasInstance<GlobalTournamentRoot>())
            {
                return TournamentMode.GlobalTournament;
            }

            return null;
        }

        public TournamentMode GetPreviousTournamentMode(TournamentMode currentTournamentMode)
        {
            return GetEntry(currentTournamentMode, -1);
        }

        public TournamentMode GetNextTournamentMode(TournamentMode currentTournamentMode)
        {
            return GetEntry(currentTournamentMode, 1);
        }

        private TournamentMode GetEntry(TournamentMode currentTournamentMode, int direction)
        {
            // The current mode's index is offset by the direction. For example, next from
            // TeamBattle gives raw index 2. A mode not in the list gives -1 from FindIndex, so the
            // raw index becomes 0 for next and -2 for previous.
            var index = _entries.FindIndex(e => e.Mode == currentTournamentMode) + direction;
            var entry = GetEntry(index);
            return entry.Mode;
        }

        private Entry GetEntry(int index)
        {
            // The raw index is passed through MathUtils.CircularModulus with the entry count
            // before the list lookup.
            var finalIndex = MathUtils.CircularModulus(index, _entries.Count);
            return _entries[finalIndex];
        }

        /// <summary>
        /// Pairs a tournament mode with its injected model.
        /// </summary>
        private class Entry
        {
            public readonly TournamentMode Mode;
            public readonly TournamentModel Model;

            public Entry(TournamentMode mode, TournamentModel model)
            {
                Mode = mode;
                Model = model;
            }
        }
    }
}
