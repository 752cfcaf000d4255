/*
 * Shows one resource amount in the HUD and animates it when its view model changes. Configure must
 * be called first: it injects this component, fetches the delta view model for the configured
 * resource type, subscribes to its changes and writes the current value.
 */
using DG.Tweening;
using DG.Tweening.Core;
using TMPro;
using UnityEngine;
using Alsanor.DiamondDash.Foundation;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.GameResources;
using Alsanor.DiamondDash.Foundation.Utils;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Hud
{
    public class ResourceView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _amountText;
        [SerializeField]
        private ResourceType _resourceType;

        [Inject]
        private ViewModelController _viewModelController;

        private ViewModelDelta<int> _viewModel;

        private int _amount =0;  
        
        public void Configure(Injector injector)
        {
            injector.Inject(this);
            _viewModel = _viewModelController.GetViewModelDelta (_resourceType);
            _viewModel.ChangedSignal.AddListener(OnChanged);
            SetAmount(_viewModel.Value);
        }

        private void OnDestroy()
        {
            // Only a configured view has subscribed, and injection is the first step of Configure.
            if (this._viewModelController != null)
            {
                this._viewModel.ChangedSignal.RemoveListener(this.OnChanged);
            }
        }

        private void OnChanged(int from, int to)
        {
            // A real change first jumps to the old value and then tweens to the new one. For
            // example, a change from 100 to 150 shows 100 and counts up. Equal values are simply
            // written.
            if (from != to)
            {
                SetAmount(from);
                this.AnimateAmountTo(to);
            }
            else
            {
                SetAmount(to);
            }
        }

        private void SetAmount(int value)
        {
            _amount = value;
            _amountText.text = L.FormatNumber(value);
        }
        
        public int GetDisplayedAmount()
        {
            return _amount;
        }

        /// <summary>How far the model is ahead of the shown amount.</summary>
        public int GetModelViewDelta()
        {
            // For example, with 150 in the model and 120 shown, this returns 30. Before Configure
            // it returns 0.
            return _viewModel != null ? _viewModel.Value - _amount : 0;
        }

        public void SetDisplayedAmount(int value)
        {
            SetAmount(value);
        }

        private void AnimateAmountTo(int to)
        {
            // The tween reads _amount on each step and writes through SetAmount, so the text and
            // the stored amount stay in step.
            DOTween.To( () => _amount, (val) => {SetAmount(val);}, to, DdConfiguration.Menu.ResourceAmountChangeAnimationDuration);
        }

    }
}
