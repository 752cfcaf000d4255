/*
 * Shows three tournament images as a ring of slots, with one active in the centre and its
 * neighbours dimmed on either side. Configure must run first, because it fills the static sprite
 * map that every Slot constructor reads. Reconfigure rebuilds the ring around a tournament mode,
 * and Switch moves the active index and animates each image into its placeholder. While a sequence
 * runs, AreNavigationAnimationsRunning reports true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Tournaments.LandscapeTournamentPanel
{
    public class TournamentCarousel : MonoBehaviour
    {
        private static readonly Color ActiveColor = Color.white;
        /// <summary>
        /// Neighbouring slots are drawn at 30% alpha; the active slot is fully opaque.
        /// </summary>
        private static readonly Color InactiveColor = new Color(1, 1, 1, 0.3f);

        [SerializeField] 
        private RectTransform _placeholderLeft;
        [SerializeField] 
        private RectTransform _placeholderActive;
        [SerializeField] 
        private RectTransform _placeholderRight;
        
        [SerializeField] 
        private Image _image0;
        [SerializeField] 
        private Image _image1;
        [SerializeField] 
        private Image _image2;
        
        [SerializeField] 
        private Sprite _spriteWt;
        [SerializeField] 
        private Sprite _spriteTb;
        [SerializeField] 
        private Sprite _spriteGt;

        [Inject] 
        private TournamentNavigation _tournamentNavigation;

        /// <summary>
        /// Static, so it is shared by all carousel instances and refilled by each Configure.
        /// </summary>
        private static readonly Dictionary<TournamentMode, Sprite> TournamentSpriteMapping = new Dictionary<TournamentMode, Sprite>(3);

        private DG.Tweening.Sequence _runningSequence;

        private readonly List<Slot> _slots = new List<Slot>(3);
        /// <summary>
        /// Index of the centre slot in _slots. The left and right slots are its ring neighbours, so
        /// with the active index at 0, the left slot is index 2.
        /// </summary>
        private int _activeSlotIndex = 1;

        private Slot LeftSlot => _slots[MathUtils.CircularModulus(_activeSlotIndex - 1, _slots.Count)];
        private Slot ActiveSlot => _slots[_activeSlotIndex];
        private Slot RightSlot => _slots[MathUtils.CircularModulus(_activeSlotIndex + 1, _slots.Count)];

        public void Configure()
        {
            TournamentSpriteMapping[TournamentMode.Weekly] = _spriteWt;
            TournamentSpriteMapping[TournamentMode.GlobalTournament] = _spriteGt;
            TournamentSpriteMapping[TournamentMode.TeamBattle] = _spriteTb;
        }

        /// <summary>
        /// Slots 0, 1 and 2 always receive _image0, _image1 and _image2, holding the previous,
        /// initial and next modes. The active index is reset to the middle one. A zero-length
        /// UpdateView snaps the images into place.
        /// </summary>
        public void Reconfigure(TournamentMode initialTournamentMode)
        {
            _activeSlotIndex = 1;
            _slots.Clear();
            _slots.Insert(0, new Slot(_tournamentNavigation.GetPreviousTournamentMode(initialTournamentMode), _image0));
            _slots.Insert(1, new Slot(initialTournamentMode, _image1));
            _slots.Insert(2, new Slot(_tournamentNavigation.GetNextTournamentMode(initialTournamentMode), _image2));
            
            StartCoroutine(UpdateView(0.0f));
        }

        public void Switch(TournamentMode targetTournamentMode, float transitionTime, TournamentSwitchDirection? tournamentSwitchDirection)
        {
            StartCoroutine(SwitchEnumerator(targetTournamentMode, transitionTime, tournamentSwitchDirection));
        }

        /// <summary>
        /// _runningSequence is cleared only after its sequence completes in UpdateView.
        /// </summary>
        public bool AreNavigationAnimationsRunning()
        {
            return _runningSequence != null;
        }

        private IEnumerator UpdateView(float transitionTime)
        {
            // All tweens go in at time 0, so color and position changes run in parallel over
            // transitionTime.
            _runningSequence = DOTween.Sequence();
            
            UpdateColors(_runningSequence, LeftSlot, ActiveSlot, RightSlot, transitionTime);
            UpdatePositions(_runningSequence, transitionTime);

            yield return _runningSequence.WaitForCompletion();

            _runningSequence = null;
        }

        /// <summary>
        /// Not an iterator: the index change happens right away during Switch, and only the
        /// returned UpdateView runs as a coroutine.
        /// </summary>
        private IEnumerator SwitchEnumerator(TournamentMode targetTournamentMode, float transitionTime, TournamentSwitchDirection? tournamentSwitchDirection)
        {
            if (tournamentSwitchDirection.HasValue)
            {
                // Previous steps one slot left and any other direction steps right. From active
                // index 1, Previous gives 0 and Next gives 2.
                int tournamentSwitchDirectionModifier =
                    tournamentSwitchDirection == TournamentSwitchDirection.Previous ? -1 : 1;

                _activeSlotIndex =
                    MathUtils.CircularModulus(_activeSlotIndex + tournamentSwitchDirectionModifier,
                        _slots.Count);

                if (ActiveSlot.TournamentMode != targetTournamentMode)
                {
                    // The adjacent slot does not always hold the target tournament, so jump directly to the slot that does.
                    _activeSlotIndex = _slots.FindIndex(s => s.TournamentMode == targetTournamentMode);
                }
            }
            else
            {
                // With no direction, the slot holding the target mode becomes active directly.
                _activeSlotIndex = _slots.FindIndex(s => s.TournamentMode == targetTournamentMode);
            }

            return UpdateView(transitionTime);
        }

        private static void UpdateColors(Sequence sequence, Slot leftSlot, Slot activeSlot, Slot rightSlot, float transitionTime)
        {
            sequence
                .Insert(0, leftSlot.Image.DOColor(InactiveColor, transitionTime))
                .Insert(0, activeSlot.Image.DOColor(ActiveColor, transitionTime))
                .Insert(0, rightSlot.Image.DOColor(InactiveColor, transitionTime));
        }

        /// <summary>
        /// Images are never re-sprited on a switch. Each slot's image simply moves to the
        /// placeholder that matches its new role.
        /// </summary>
        private void UpdatePositions(Sequence sequence, float transitionTime)
        {
            LeftSlot.AnimateTo(sequence, _placeholderLeft, transitionTime);
            ActiveSlot.AnimateTo(sequence, _placeholderActive, transitionTime);
            RightSlot.AnimateTo(sequence, _placeholderRight, transitionTime);
        }

        private class Slot
        {
            public TournamentMode TournamentMode;
            public Image Image;

            public Slot(TournamentMode tournamentMode, Image image)
            {
                TournamentMode = tournamentMode;
                Image = image;
                Image.sprite = TournamentSpriteMapping[tournamentMode];
            }
            
            public void AnimateTo(Sequence sequence, RectTransform target, float transitionTime)
            {
                // Reparenting keeps the world position, so the image starts from where it was and
                // then tweens its size and anchored position into the placeholder.
                Image.rectTransform.SetParent(target, true);
                sequence.Insert(0, Image.rectTransform.DOSizeDelta(target.sizeDelta, transitionTime));
                sequence.Insert(0, Image.rectTransform.DOAnchorPos(Vector2.zero, transitionTime));
            }
        }
    }
}
