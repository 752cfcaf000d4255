using Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle.Core;
using UnityEngine;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.TeamBattle
{
    /// <summary>
    /// Guarantees the Animation component that Awake fetches.
    /// </summary>
    [RequireComponent(typeof(Animation))]
    public class TeamBattleTeamSelectionAnimationController : MonoBehaviour
    {
        [SerializeField]
        private AnimationClip _selectRedClip;
        [SerializeField]
        private AnimationClip _selectBlueClip;

        private Animation _teamSelectionAnimation;

        private void Awake()
        {
            _teamSelectionAnimation = this.GetComponent<Animation>();
        }

        /// <summary>
        /// Modifies the animation so it is in "frame 0" for the selected team.
        /// This is used when the score view is loading up or has changed its teams.
        /// </summary>
        /// <param name="teamColor">The team color as they exist in the current selection.</param>
        public void SetupTeamSelection(TeamBattleTeam.Color teamColor, bool forceLastFrame = false)
        {
            // The reference stays null until Awake has run, for example while the object has never
            // been active.
            if (_teamSelectionAnimation == null || _teamSelectionAnimation.gameObject == null)
            {
                return;
            }

            var selectionClip = teamColor == TeamBattleTeam.Color.Red ? _selectRedClip : _selectBlueClip;

            if (selectionClip == null)
            {
                return;
            }

            _teamSelectionAnimation.clip = selectionClip;
            var animationState = _teamSelectionAnimation[_teamSelectionAnimation.clip.name];
            float normalizedTime = 0.0f;

            // An inactive object cannot play the clip, so it is posed at its end state instead.
            if (forceLastFrame || !this._teamSelectionAnimation.gameObject.activeInHierarchy)
            {
                normalizedTime = 1.0f;
            }

            animationState.normalizedTime = normalizedTime;
            // Enable at full weight, sample once, then disable: this applies the pose without
            // leaving the state playing.
            animationState.enabled = true;
            animationState.weight = 1;

            _teamSelectionAnimation.Sample();
            animationState.enabled = false;
        }

        /// <summary>
        /// Plays the animation in its current state.
        /// </summary>
        public void PlayTeamSelection()
        {
            // Checks only the object's own active flag, not its parents'.
            if (this._teamSelectionAnimation.gameObject.activeSelf)
            {
                this._teamSelectionAnimation.enabled = false;
                this._teamSelectionAnimation.enabled = true;
                this._teamSelectionAnimation.Play();
            }
        }
    }
}
