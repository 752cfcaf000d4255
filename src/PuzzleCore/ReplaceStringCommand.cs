/*
 * A command whose Do returns a fixed replacement and remembers the input it replaced; Undo returns
 * that remembered input and ignores its own argument.
 */
namespace PuzzleCore
{
    public class ReplaceStringCommand : ICommand<string>
    {
        private string replacement;
        private string oldValue;

        public ReplaceStringCommand(string replacement)
        {
            this.replacement = replacement;
        }

        public string Do(string input)
        {
            oldValue = input;
            return replacement;
        }

        public string Undo(string input)
        {
            return oldValue;
        }
    }
}
