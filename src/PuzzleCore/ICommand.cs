/*
 * Defines a reversible command over T: Do and Undo each map an input value to an output value.
 */
namespace PuzzleCore
{
	public interface ICommand<T>
	{
		T Do (T input);
		T Undo (T input);
	}
}
