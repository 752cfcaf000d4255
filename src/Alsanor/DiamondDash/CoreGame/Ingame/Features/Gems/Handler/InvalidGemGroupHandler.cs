/*
 * Grays out a tapped group that cannot be removed and restores it after one second. Each grayed
 * group is tracked in a list with its own DelayHandler. OnPostGameUpdate runs the handler of every
 * expired item and drops that item from the list.
 */
using System.Collections.Generic;
using PuzzleCore;
using Alsanor.DiamondDash.CoreGame.Ingame.Gems;
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Gems.Handler
{
    public class InvalidGemGroupHandler : Feature
    {
        private const float DelayTillReset = 1F;
        [Inject] private GemGroupController _gemGroupController;
        private List<InvalidGroupStackItem> _delayStack;

        public InvalidGemGroupHandler()
        {
            _delayStack = new List<InvalidGroupStackItem>();
        }

        public void OnPostGameUpdate()
        {
            var stackSize = _delayStack.Count;
            // Walks backwards so that removing an item does not shift the items still to be
            // visited.
            for (var i = stackSize - 1; i >= 0; i--)
            {
                if (_delayStack[i].Handler.Expired())
                {
                    _delayStack[i].Handler.TryExecute();
                    _delayStack.Remove(_delayStack[i]);
                }
            }
        }

        public void OnProcessInvalidGemGroup(Entity item, GemGroup group)
        {
            // Gray out the actual group
            // The group disappears back to normal after 1 second
            InvalidGroupStackItem stackItem =
                _delayStack.Find(currItem => currItem.Group.Contains(item));
            // A new group is grayed and tracked only if no tracked group already contains the
            // tapped gem. Otherwise only the delay restarts: a tap at 0.0 and another at 0.6 keep
            // the group gray until the delay expires after 1.6.
            if (stackItem == null)
            {
                _gemGroupController.GrayscaleGemGroup(group);

                stackItem = new InvalidGroupStackItem
                {
                    Group = group,
                    Handler = new DelayHandler()
                };
                stackItem.Handler.SetListener(stackItem.ResetGroup);
                stackItem.Handler.StartDelay(DelayTillReset);

                _delayStack.Add(stackItem);
            }
            else
            {
                stackItem.Handler.StartDelay(DelayTillReset);
            }
        }
    }
}
