/*
 * Base for the views of one boost entry on the boost selection screen. It reads the boost, its
 * type and its configuration through the attached BoostEntry, which must be set before Configure
 * runs. It fills in the shared icon, title and enhanced-effect objects, and subclasses call
 * base.Configure first and then draw their own badges. An optional buy button is wired to the
 * virtual OnBuyPressed, which does nothing here.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Alsanor.DiamondDash.Boosts;
using Alsanor.DiamondDash.CoreGame.Models;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.MainPlayer;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.BoostSelection
{
    public abstract class BoostEntryState : MonoBehaviour
    {
        [SerializeField]
        protected Image _boostIconImg;

        [SerializeField]
        protected TextMeshProUGUI _titleTxt;

        [SerializeField]
        protected GameObject _enhancedObj;

        [SerializeField]
        protected GameObject _enhancedIconEffectObj;

        /// <summary>
        /// _buyBtn may be left empty; every use of it is guarded by a null check.
        /// </summary>
        [IgnoreReferenceCheck]
        [SerializeField]
        protected Button _buyBtn;

        /// <summary>
        /// Looked up from SceneRoot on every access rather than cached; MainPlayer below also goes
        /// through it.
        /// </summary>
        public BoostSelectionRoot SelectionRoot
        {
            get { return SceneRoot.GetInstance<BoostSelectionRoot>(); }
        }

        /// <summary>
        /// Every protected accessor below reads through this, so it must be assigned before
        /// Configure or any of them is used.
        /// </summary>
        public BoostEntry BoostEntry { get; set; }

        protected BoostConfiguration BoostConfiguration
        {
            get { return BoostEntry.BoostConfiguration; }
        }

        protected BoostType BoostType
        {
            get { return BoostEntry.BoostType; }
        }

        protected IResource Boost
        {
            get { return BoostEntry.Boost; }
        }

        protected IMainPlayer MainPlayer
        {
            get { return SelectionRoot.MainPlayer; }
        }

        /// <summary>
        /// Affects only the buy button, and does nothing when none is assigned.
        /// </summary>
        public void ChangeButtonsState(bool state)
        {
            if (_buyBtn != null)
            {
                _buyBtn.interactable = state;
            }
        }

        private void Start()
        {
            if (_buyBtn != null)
            {
                _buyBtn.onClick.AddListener(OnBuyPressed);
            }
        }

        public virtual void Configure()
        {
            // A boost counts as enhanced when its type carries an empowered variant. That decides
            // both which objects are active and which switch picks the icon and title.
            bool isEnhancedBoost = BoostType.EmpoweredType.HasValue;

            // Enhanced view
            _enhancedObj.SetActive(isEnhancedBoost);
            _enhancedIconEffectObj.SetActive(isEnhancedBoost);

            // Normal
            if (!isEnhancedBoost)
            {
                // Base types not listed here keep whatever sprite and title were set before.
                switch (BoostConfiguration.BaseType)
                {
                    case BoostType.BaseType.MysticBomb:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostBomb;
                        _titleTxt.text = L.Format("boostMysticBomb");
                        break;
                    case BoostType.BaseType.TimeBonus:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostTimeBonus;
                        _titleTxt.text = L.Format("boostTimeBonus");
                        break;
                    case BoostType.BaseType.ColorSplash:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostColorSplash;
                        _titleTxt.text = L.Format("boostColorSplash");
                        break;
                    case BoostType.BaseType.BlackHole:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostBlackHole;
                        _titleTxt.text = L.Format("boostBlackhole");
                        break;
                    case BoostType.BaseType.SuperCube:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostCube;
                        _titleTxt.text = L.Format("boostSort");
                        break;
                }
            }
            else
            {
                // The two black hole variants share one sprite and differ only by title, while the
                // splash and cube variants reuse the normal titles with enhanced sprites.
                switch (BoostType.EmpoweredType.Value)
                {
                    case BoostType.EmpoweredStateType.MightySplash:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostEnhancedColorSplash;
                        _titleTxt.text = L.Format("boostColorSplash");
                        break;
                    case BoostType.EmpoweredStateType.BlackHoleBinary:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostEnhancedBlackHole;
                        _titleTxt.text = L.Format("event_empowered_hole1_name");
                        break;
                    case BoostType.EmpoweredStateType.BlackHoleSuperNova:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostEnhancedBlackHole;
                        _titleTxt.text = L.Format("event_empowered_hole2_name");
                        break;
                    case BoostType.EmpoweredStateType.FlowerCube:
                        _boostIconImg.sprite = SpriteDatabase.Instance.BoostEnhancedCube;
                        _titleTxt.text = L.Format("boostSort");
                        break;
                }
            }
        }

        /// <summary>
        /// Empty hook; a subclass overrides it to react to the buy button.
        /// </summary>
        protected virtual void OnBuyPressed()
        {
        }
    }
}
