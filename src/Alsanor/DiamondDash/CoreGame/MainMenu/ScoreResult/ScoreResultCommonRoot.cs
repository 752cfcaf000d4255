/*
 * Extends the score result screen with a speed-up control, team battle bonus display and score cue
 * animations. Configure passes the statistics to the base screen, then for team battles replaces
 * the shown score with the charm and team bonus total and configures the bonus element. It also
 * collects the score cue animation states and hands the score steps to ScoreCueAnimation. The
 * speed-up button and Dismiss share the global Time.timeScale, which Dismiss sets back to 1.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.CoreGame.Ingame.Features.Tracking;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.ScoreResult
{
    public class ScoreResultCommonRoot : ScoreResultRoot
    {
        [Header("Team Battle")]
        [SerializeField] private TextMeshProUGUI _charmBonusTxt;
        [SerializeField] private GameObject _charmBonusContainer;

        [Header("Misc")]
        [SerializeField] private ScoreCueAnimation _scoreCue;
        [SerializeField] private Animation _scoreCueClips;
        [SerializeField] private Animation _rootAnim;
        [SerializeField] private AnimationClip _rewardResultAnim;
        [SerializeField] private Button _speedUpButton;

        private bool _isTeamBattle;

        private AnimationState[] _scoreCueStates;

        public bool cheat;

        /// <summary>
        /// Speeds all scaled time in the game tenfold, not just this screen, until Dismiss resets
        /// it.
        /// </summary>
        public void OnSpeedUpPressed()
        {
            _speedUpButton.interactable = false;
            Time.timeScale = 10f;
        }

        public override void Dismiss()
        {
            _speedUpButton.interactable = false;
            Time.timeScale = 1f;
            _rootAnim.Stop();
            TransitionSample(Transitions.SceneTransition.HudMinimal, 1);
      
            _viewModel.Level.Update(true);
            _viewModel.Experience.Update(true);
            _viewModel.Coins.Update(true);

            base.Dismiss();
        }

        /// <summary>
        /// With cheat set, the base configuration is skipped and only the steps below run.
        /// </summary>
        public void Configure(IngameStatisticsModel ingameStatistics, bool tb = false, int tbBonus = 0)
        {
            if(!cheat)
                base.Configure(ingameStatistics);

            if (tb)
            {
                _isTeamBattle = true;
                _score = ingameStatistics.ScoreWithTBCharmAndTeamBonus;
                _charmBonusTxt.text = L.Format("ui_percentage", tbBonus);

                _charmBonusContainer.GetComponent<ScoreBonus>().Configure(tbBonus);
            }

            _scoreCueStates = GetScoreCueStates();

            // The cue steps are the plain score, the score with level bonus and, for team battles,
            // the bonus total, so ScoreCueAnimation receives two or three values.
            if (_scoreCue != null)
            {
                var scores = new List<int>();
                scores.Add(ingameStatistics.Score);
                scores.Add(ingameStatistics.ScoreWithLevelBonus);

                if (tb)
                {
                    scores.Add(ingameStatistics.ScoreWithTBCharmAndTeamBonus);
                }

                _scoreCue.Configure(scores);
            }
        }

        /// <summary>
        /// Copies the states of the cue Animation into an array sized by its clip count, in
        /// enumeration order, so PlayScoreCueClip can address them by index; without a cue
        /// Animation it returns null.
        /// </summary>
        private AnimationState[] GetScoreCueStates()
        {
            if (_scoreCueClips != null)
            {
                var animations = new AnimationState[_scoreCueClips.GetClipCount()];
                var i = 0;
                foreach (AnimationState anim in _scoreCueClips)
                {
                    animations[i] = anim;
                    i++;
                }

                return animations;
            }

            return null;
        }

        /// <summary>
        /// For non-team battles the running animation is cut off and the reward result plays at
        /// once; team battles and dismissed screens are left unchanged.
        /// </summary>
        public void showTeamBattlePart()
        {
            if (!_isTeamBattle && !Dismissed)
            {
                _rootAnim.Stop();
                PlayResultReward();
            }
        }

        /// <summary>
        /// The index must lie within the states collected in Configure.
        /// </summary>
        public void PlayScoreCueClip(int clip)
        {
            _scoreCueClips.Play(_scoreCueStates[clip].name);
        }

        public void PlayResultReward()
        {
            _speedUpButton.interactable = false;

            if (!Dismissed)
            {
                _rootAnim.clip = _rewardResultAnim;
                _rootAnim.Play();
            }
        }
    }
}
