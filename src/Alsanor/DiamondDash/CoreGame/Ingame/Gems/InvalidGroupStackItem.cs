/*
 * Holds a gem group with its delay handler; ResetGroup asks the injected controller to undo the
 * group's grayscale state.
 */
using Alsanor.DiamondDash.CoreGame.Ingame.Utils;
using PuzzleCore;

namespace Alsanor.DiamondDash.CoreGame.Ingame.Gems {
  public class InvalidGroupStackItem : Model {
    [Inject]
    private GemGroupController _gemGroupController;

    public InvalidGroupStackItem() {
    }

    public DelayHandler Handler { get; set; }
    public GemGroup Group { get; set; }

    public void ResetGroup() {
      _gemGroupController.ResetGrayscaleGemGroup(Group);
    }
  }
}
