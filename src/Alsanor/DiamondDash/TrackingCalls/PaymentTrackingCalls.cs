/*
 * Records the steps of one shop purchase as "payment_details" events, each tagged with the flow
 * that opened the shop. The current flow is serialized under a prefs key every time it changes,
 * and Initialize loads it back. Because of this, a purchase that is still open after a reload
 * keeps reporting the same flow. Cancel, validation success and validation failure send their
 * event and then clear the flow. Steps reported while no flow is set produce no event.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.TrackingCalls
{
    using Tracking = Alsanor.Tracking.Tracking;

    public class PaymentTrackingCalls : CommonSerializer<PaymentTrackingCalls>
    {
        private const string PlayerPrefsKey = "PaymentTrackingCallsPrefsKey";

        [JsonProperty]
        private PaymentFlow? _currentPaymentFlow;

        public void Initialize()
        {
            LoadInto(PlayerPrefsKey);
        }

        public void TrackOpen(PaymentFlow flow)
        {
            SetCurrentPaymentFlow(flow);
            // The flow is stored before tracking, because Track sends nothing while no flow is
            // set.
            Track(PaymentStep.OpenShop, flow);
        }

        public void TrackBuyPressed()
        {
            Track(PaymentStep.BuyClicked, _currentPaymentFlow);
        }

        public void TrackCancelled()
        {
            Track(PaymentStep.StorePurchaseCancelled, _currentPaymentFlow);
            // Clearing comes after the event so that the cancel step is still sent with its flow.
            SetCurrentPaymentFlow(null);
        }

        public void TrackValidating()
        {
            Track(PaymentStep.Validating, _currentPaymentFlow);
        }

        public void TrackValidationSuccess()
        {
            Track(PaymentStep.ValidationSuccess, _currentPaymentFlow);
            SetCurrentPaymentFlow(null);
        }

        public void TrackValidationFailed()
        {
            Track(PaymentStep.ValidationFailed, _currentPaymentFlow);
            SetCurrentPaymentFlow(null);
        }

        private void SetCurrentPaymentFlow(PaymentFlow? flow)
        {
            _currentPaymentFlow = flow;
            // Each change is saved at once, so the stored copy always matches the field.
            Save(PlayerPrefsKey);
        }

        private void Track(PaymentStep step, PaymentFlow? flow)
        {
            // The check is on the stored flow, not on the argument. Any step reported after the
            // flow was cleared, or before any TrackOpen, is dropped.
            if (_currentPaymentFlow.HasValue)
            {
                var gameTrackingDictionary = new Dictionary<string, object>
                {
                    {"step", step.ToString().ToLower()},
                    {"flow", flow.Value.ToString().ToLower()}
                };
                Tracking.Track("payment_details", gameTrackingDictionary);
            }
        }
    }
}
