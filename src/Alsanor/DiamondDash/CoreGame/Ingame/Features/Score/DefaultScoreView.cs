/*
 * Score view that adds nothing and uses BaseScoreView's behavior unchanged.
 */
namespace Alsanor.DiamondDash.CoreGame.Ingame.Features.Score {
    public class DefaultScoreView : BaseScoreView {}
}
