/*
 * Base for a single change to a MainPlayer, applied by MainPlayer.ExecuteTransaction after
 * dependency injection.
 */
namespace Alsanor.DiamondDash.MainPlayer
{
	public abstract class MainPlayerModelTransaction
	{
		public abstract void Execute(MainPlayer mainPlayer);
	}
}
