/*
 * Enqueues a promotion when the promotion manager reports that one can be enqueued, waiting on the
 * manager's enqueue coroutine; the provider is not mandatory and uses the Sale cooldown type.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using static Alsanor.DiamondDash.Services.Cooldowns;
using Alsanor.DiamondDash.Promotions;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class SaleNotification : NotificationProvider
    {
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IPromotionManager _promoManager;

        public override bool IsMandatory => false;
        public override string TrackingPopupName => "sale";
        protected override Type? CooldownType => Cooldowns.Type.Sale;

        protected override bool HasNotification()
        {
            return _promoManager.HasEnqueueablePromotion;
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            // Because this sits inside an iterator, EnqueuePromotion is called only when the run
            // is iterated, not when RunNotificationInternal is called.
            yield return _promoManager.EnqueuePromotion();
        }
    }
}
