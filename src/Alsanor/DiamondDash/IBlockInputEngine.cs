/*
 * Defines input locking: LockInput returns a token that UnlockInput takes back, and a separate
 * call locks input for a single frame.
 */
namespace Alsanor.DiamondDash;

public interface IBlockInputEngine
{
    BlockInputToken LockInput(string cause);
    void UnlockInput(BlockInputToken token);
    void LockInputOneFrame();
    bool IsBlocked();
}
