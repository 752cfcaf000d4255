/*
 * Root of the command types. The factory sets CommandFactory so a command can create further
 * commands.
 */
namespace Alsanor.DiamondDash.Foundation.Commands
{
	public abstract class BaseCommand
	{
		/// <summary>
		/// Only subclasses can read the factory, while the factory assigns it from outside after
		/// injection.
		/// </summary>
		public CommandFactory CommandFactory { protected get; set; }

		protected BaseCommand()
		{
		}
	}
}
