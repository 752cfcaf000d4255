using System.Collections;
using UnityEngine;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;

namespace Alsanor.DiamondDash.Services.Helpshift
{
    /// <summary>
    /// Opens the help FAQ: the whole list without an id, else the single entry with that id.
    /// No metadata provider is passed.
    /// </summary>
    public class HelpshiftShowFAQCommand : BaseAsyncCommand
    {
        [Inject]
        private IHelpshiftService _helpshiftService;

        public Coroutine ExecuteAsync(string faqId = null)
        {
            return StartCoroutine(Run(faqId));
        }

        public IEnumerator Run(string faqId)
        {
            if (string.IsNullOrEmpty(faqId))
            {
                _helpshiftService.ShowFAQ(null);
            }
            else
            {
                _helpshiftService.ShowSingleFAQ(faqId, null);
            }
            yield break;
        }
    }
}
