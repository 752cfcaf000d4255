/*
 * Holds the current promotion and refreshes it from mock data or a backend as Unity coroutines,
 * with changes signalled through PromotionUpdated. PromoTrigger names the moments passed to
 * CheckForEnqueuablePromotionForTrigger.
 */
using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Signals;

namespace Alsanor.DiamondDash.Promotions
{
    public interface IPromotionManager
    {
        Signal<PromotionModel> PromotionUpdated { get; }
        PromotionModel CurrentPromotion { get; }
        bool HasEnqueueablePromotion { get; }

        void Initialize();
        bool IsPromotionAvailable();

        Coroutine RefreshFromMockData();
        Coroutine RefreshFromBackend();
        /// <summary>
        /// Returns a bare IEnumerator rather than a Coroutine, so the caller must step it or start
        /// it itself.
        /// </summary>
        IEnumerator EnqueuePromotion();
        void CheckForEnqueuablePromotionForTrigger(PromoTrigger trigger);
        void ConfirmPromotionPurchase(PromotionModel model);
    }

    public enum PromoTrigger
    {
        /// <summary>
        /// The value 0, which is the default of any unset PromoTrigger.
        /// </summary>
        None,
        AfterLogin,
        AfterLevelUp,
        AfterOneRound
    }
}
