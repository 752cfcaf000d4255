/*
 * Holds the current offer. Generating and rejecting the level-up offer return Unity Coroutine
 * handles, which callers can yield on.
 */
using UnityEngine;

namespace Alsanor.DiamondDash.Offers
{
    public interface IOfferManager
    {
        OfferModel CurrentOffer { get; }
        bool IsOfferAvailable();
        bool CanProvideOffers();
        void Initialize();
        void ConfirmOffer(OfferModel offer);
        Coroutine GenerateLevelUpOffer();
        Coroutine RejectLevelUpOffer(OfferModel offer);
    }
}
