/*
 * Works through the active regular events whenever the model reports unhandled ones. For each
 * event whose reward is not yet claimed, it shows the event's info screen and then claims the
 * event, waiting on each step so that events are handled one after another.
 */
using System.Collections;
using System.Collections.Generic;
using Alsanor.DiamondDash.Commands;
using Alsanor.DiamondDash.CoreGame.MainMenu.EventInfo;
using Alsanor.DiamondDash.Foundation.Commands;
using Alsanor.DiamondDash.Foundation.Injection;
using Alsanor.DiamondDash.RegularEvents;
using Alsanor.DiamondDash.Utils;

namespace Alsanor.DiamondDash.Services.Notifications.Providers
{
    public class RegularEventsNotification : NotificationProvider
    {
        [Inject] private CommandFactory _commandFactory;
        [Inject] private IRegularEventsModel _eventsModel;

        public override bool IsMandatory => true;
        public override string TrackingPopupName => "event";

        protected override bool HasNotification()
        {
            return _eventsModel.HasUnhandledEvents();
        }

        protected override IEnumerator RunNotificationInternal(List<IEnumerator> postActionsToRun)
        {
            foreach (var evt in _eventsModel.GetActiveEvents())
            {
                if (!evt.Reward.Claimed)
                {
                    yield return _commandFactory.Get<ShowEventInfoAsyncCommand>().ExecuteAsync(evt);
                    // Claiming waits until the info screen has finished; events with a claimed
                    // reward are skipped, so a later pass does not show them again.
                    yield return _commandFactory.Get<ClaimEventCommand>().ExecuteAsync(evt);
                }
            }
        }
    }
}
