/*
 * Shows the GDPR consent popup as a coroutine, but only when the A/B testing service enables GDPR
 * and the terms are not yet accepted. It waits two seconds and checks acceptance again. It then
 * sets the language and link fields on TermsLocalisation and loads the GDPRPopupRoot scene
 * additively as a modal. Finally it configures the root and yields on ShowModal, stopping early if
 * no root was loaded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using Alsanor.DiamondDash.CoreGame.MainMenu;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.Foundation.SceneRoot;
using Alsanor.DiamondDash.Services;
using Alsanor.Legal;

namespace Alsanor.DiamondDash.Commands
{
    public class ShowGDPRPopupAsyncCommand : AsyncCommand
    {
        [Inject]
        private AbTestingService _abTestingService;

        public override IEnumerator Run()
        {
            if (_abTestingService.IsGDPREnabled()==false
                || Terms.HasAccepted())
                yield break;

            yield return new WaitForSeconds(2f);
            // Acceptance is checked a second time because it may have changed during the
            // two-second wait.
            if(Terms.HasAccepted()) 
                yield break;

            string language = LocalizationService.GetCurrentLanguage().ToString();
            TermsLocalisation.language = language;
            TermsLocalisation.termsLink = "2512";
            TermsLocalisation.policyLink = "2425";
            LoadModalSceneCommand<GDPRPopupRoot> popupCommand =
                CommandFactory.Get<LoadModalSceneCommand<GDPRPopupRoot>>();

            yield return popupCommand.ExecuteAsync(LoadSceneMode.Additive);


            GDPRPopupRoot popupRoot = popupCommand.LoadedSceneRoot;

            if(popupRoot == null)
                yield break;

            popupRoot.Configure();

            yield return popupCommand.ShowModal();
        }
    }
}
