/*
 * Keeps undo and redo stacks of commands. Do runs a command, pushes it for undo and clears the
 * redo stack. Undo pops a command, calls its Undo and moves it to the redo stack. Redo runs the
 * command's Do again and moves it back. When a stack is empty, the input is returned unchanged.
 */
using System.Collections.Generic;


namespace PuzzleCore
{
    public class UndoRedoStack<T>
    {
        private Stack<ICommand<T>> undo;
        private Stack<ICommand<T>> redo;

        public UndoRedoStack()
        {
            Reset();
        }

        public int UndoCount => undo.Count;
        public int RedoCount => redo.Count;


        public void Reset()
        {
            undo = new Stack<ICommand<T>>();
            redo = new Stack<ICommand<T>>();
        }

        public T Do(ICommand<T> cmd, T input)
        {
            var v = cmd.Do(input);
            undo.Push(cmd);
            redo.Clear();
            return v;
        }

        public T Undo(T input)
        {
            if (undo.Count > 0)
            {
                var cmd = undo.Pop();
                var v = cmd.Undo(input);
                redo.Push(cmd);

                return v;
            }

            return input;
        }

        public T Redo(T input)
        {
            if (redo.Count > 0)
            {
                var cmd = redo.Pop();
                var v = cmd.Do(input);
                undo.Push(cmd);

                return v;
            }

            return input;
        }
    }
}
