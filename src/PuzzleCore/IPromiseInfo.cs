/*
 * Identifies a promise by an integer Id and a Name.
 */
namespace PuzzleCore;

public interface IPromiseInfo
{
    int Id { get; }
    string Name { get; }
}
