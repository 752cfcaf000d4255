using System.Collections;
using DG.Tweening;
using PuzzleCore;
using UnityEngine;
using Alsanor.DiamondDash.Cheats;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Effects
{
    public class OutroSequencer : Controller
    {
        [Inject] Round _round;
        [Inject] BoardView _boardView;
        [Inject] LastHurrayBoardEffectsController _lastHurrayBoardEffects;
        [Inject] LevelConfigModel _config;

        readonly AssetProxy<OutroTextsView> _view = PrefabLoader.LoadLater<OutroTextsView>("OutroTexts");

        readonly AssetProxy<LastHurrayOutroView> _viewLastHurrayTextPart = PrefabLoader.LoadLater<LastHurrayOutroView>("LastHurrayTexts");

        float _timeScale = 1f;

        /// <summary>
        /// Runs the "time is over" banner and then, when the config enables it, the Last Hurray
        /// finale; with the fast flow cheat on, nothing plays at all.
        /// </summary>
        public IEnumerator Run () {
			if(Cheating.IsEnabled(Cheating.Cheat.FastFlow)) {
				yield break;
			}

            // Board centre in cell units, the same formula the board effects use.
            Vector3 boardCenter = new Vector3(_round.currentLevel.size.x * 0.5f - 0.5f, _round.currentLevel.size.y * 0.5f - 0.5f);

            if (_config.MetagameConfiguration.EnableLastHurrayOutro) {
                yield return RunTimesUpOutroSequence(boardCenter);
                yield return RunLastHurrayOutroSequence(boardCenter);
            }
            else {
                yield return RunTimesUpOutroSequence(boardCenter);
            }
        }

        private IEnumerator RunTimesUpOutroSequence(Vector3 centerPos) {
            var sequence = PrefabLoader.Create<OutroTextsView>(_view.asset, _boardView, centerPos);
            yield return sequence.StartSequence(_timeScale);
            Object.Destroy(sequence.gameObject);
        }

        private IEnumerator RunLastHurrayOutroSequence(Vector3 centerPos) {
            var sequenceTexts = PrefabLoader.Create<LastHurrayOutroView>(_viewLastHurrayTextPart.asset, _boardView, centerPos);

            // The logo runs in parallel and is not awaited; the board effects begin once the logo
            // reaches its final position, while its fade-out still plays.
            RunLastHurrayPart1Sequence(sequenceTexts).RunCoroutine();

            yield return new WaitForSeconds(sequenceTexts.ReachedFinalPositionDuration);

            yield return _lastHurrayBoardEffects.StartSequence(centerPos, _timeScale);
        }

        private IEnumerator RunLastHurrayPart1Sequence(LastHurrayOutroView texts) {
            yield return texts.StartSequence(_timeScale);
            Object.Destroy(texts.gameObject);
        }
    }
}
