/*
 * Loads the SalesIntroRoot modal additively, builds its configuration from the promotion's "panda"
 * sprite and localized "teaser" text, applies it and shows the modal. ExecuteAsync returns the
 * coroutine handle so callers can wait for the whole sequence.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Promotions;
using Alsanor.DiamondDash.RegularEvents;

namespace Alsanor.DiamondDash.CoreGame.MainMenu.Sales.SalesIntro
{
    public class ShowSalesIntroAsyncCommand : BaseAsyncCommand
    {
        [Inject]
        private IRegularEventsModel _regularEvents;
        
        public Coroutine ExecuteAsync(PromotionModel promotionModel)
        {
            return StartCoroutine(Run(promotionModel));
        }

        IEnumerator Run(PromotionModel promotionModel)
        {
            var command = CommandFactory.Get<LoadModalSceneCommand<SalesIntroRoot>>();
            yield return command.ExecuteAsync(LoadSceneMode.Additive);

            var configuration = new SalesIntroRoot.Configuration();
            // If GetSpriteByKey returns null, SalesIntroRoot hides the decoration.
            configuration.DecorationSprite = promotionModel.GetSpriteByKey("panda");
            configuration.SpeechBubbleText = promotionModel.GetLocalizedTextByKey("teaser");

            // The root is configured after the load and before ShowModal, so it is filled when it
            // appears.
            var salesIntroRoot = command.LoadedSceneRoot;            
            salesIntroRoot.Configure(configuration);
            
            yield return command.ShowModal(true);
        }
    }
}
