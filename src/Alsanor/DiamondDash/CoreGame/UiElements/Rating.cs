/*
 * Row of rating buttons: a click plays a sound, stores the button's zero-based index as
 * RatingValue and shows the on sprite on that button and all before it, the off sprite on the
 * rest.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Alsanor.DiamondDash.Foundation;

namespace Alsanor.DiamondDash.CoreGame.UiElements
{
    public class Rating : MonoBehaviour
    {
        public int RatingValue { get; private set; }
        [SerializeField]
        private Sprite _onImage = null;
        [SerializeField]
        private Sprite _offImage = null;
        [SerializeField]
        private List<Button> _ratingBtnList = new List<Button>();

        private void Start()
        {
            for (int i = 0; i < _ratingBtnList.Count; i++)
            {
                // Copied per iteration so each listener captures its own index rather than the
                // shared loop variable.
                int index = i;
                _ratingBtnList[i].onClick.AddListener(() => { OnRatingPressed(index); });
            }
        }

        private void OnRatingPressed(int index)
        {
            AudioManager.PlayOneShot(AudioManager.AvailableSounds.Click);

            RatingValue = index;
            for (int i = 0; i < _ratingBtnList.Count; i++)
            {
                // Pressing the third button gives RatingValue 2, lighting buttons 0 to 2.
                _ratingBtnList[i].image.sprite = i <= RatingValue ? _onImage : _offImage;
            }
        }
    }
}
