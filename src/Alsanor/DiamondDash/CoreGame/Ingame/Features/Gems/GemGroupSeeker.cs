using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;

// Feature is checking the board for equal color groups and creates a list of available GemGroups

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Gems
{
    /// <summary>
    /// Rebuilds the gem groups after each game update and broadcasts the full list to listeners.
    /// </summary>
    public class GemGroupSeeker : Feature
    {
        [Inject] private GemSystem _gemSystem;
        [Inject] private Events _events;
        private bool _startWatching;

        public void OnEntitiesSettled()
        {
            // Nothing is scanned until the board has settled the first time; after that scanning
            // runs on every update.
            _startWatching = true;
        }

        public void OnPostGameUpdate()
        {
            // Finally start watching GemGroup asset list
            if (_startWatching)
            {
                _gemSystem.UpdateGemGroupList(
                    new GemSystem.RemovedGemGroup(_events.RemovedGemGroup),
                    new GemSystem.AlteredGemGroup(_events.AlteredGemGroup)
                );

                // A fresh list is passed so listeners can hold or sort it without touching the
                // dictionary held by GemSystem.
                _events.ProcessGemGroupList(new System.Collections.Generic.List<GemGroup>(_gemSystem.GemGroups.Values));
            }
        }
    }
}
