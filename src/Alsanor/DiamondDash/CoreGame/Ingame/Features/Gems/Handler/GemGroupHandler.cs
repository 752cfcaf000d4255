/*
 * Handles a tap on a gem group. A valid group is removed from the board and scored; an invalid one
 * is left alone and stops further processing of the input. While fire mode is active, the group's
 * neighbour gems are removed with it, using the fire-mode explosion, and are returned through
 * additionalGems. Otherwise only the group is removed, with the default effect. The score
 * calculator is created in OnPostInit and must exist before any input arrives.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Effects;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.MagicFire;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Score;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Gems.Handler
{
    public class GemGroupHandler : Feature
    {
        [Inject] private Grid _grid;
        [Inject] private GemGroupController _gemGroupController;
        [Inject] private ScoreSystem _scoreSystem;
        [Inject] private MagicFiremodeSystem _firemodeSystem;

        private IScoreCalculator _calculator;

        public void OnPostInit()
        {
            _calculator = _scoreSystem.CreateCalculator<BaseGemGroupCalculator>();
        }

        [Priority(1000)]
        public bool OnProcessGemGroupInput(Entity item, GemGroup group, out HashSet<Entity> additionalGems)
        {
            if (group.IsValid())
            {
                if (_firemodeSystem.IsActive)
                {
                    var neighbourHash = BoardAccessor.GetNeighbourGemsOfGemGroup(_grid, group, false);
                    var entities = GemGroupController.CreateEntityArrayByCombineWithHashList(group, neighbourHash);
                    additionalGems = neighbourHash;

                    _gemGroupController.RemoveGemsFromBoard(entities, GemDestroyEffectType.FireModeExplosion);
                    // Scoring uses the combined array's length, so neighbour gems earn points
                    // along with the group items.
                    _scoreSystem.UpdateScore(entities.Length, _calculator);
                }
                else
                {
                    // The click sound plays only when fire mode is neither active nor available.
                    if (!_firemodeSystem.IsAvailable)
                    {
                        AudioManager.PlayOneShot(AudioManager.AvailableSounds.GemClick);
                    }

                    // additionalGems gets an empty set rather than null here and on the invalid
                    // path.
                    additionalGems = new HashSet<Entity>();
                    _gemGroupController.RemoveGemGroupFromBoard(group, GemDestroyEffectType.Default);
                    _scoreSystem.UpdateScore(group.Items.Length, _calculator);
                }

                // True means propagate gem input signal
                return true;
            }
            else
            {
                additionalGems = new HashSet<Entity>();

                // False stops processing the input signal!
                return false;
            }
        }
    }
}
