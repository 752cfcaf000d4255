/*
 * Holds integer code points from start up to but excluding end: (65, 91) yields 65 through 90,
 * with a Count of 26.
 */
using System.Collections.Generic;
using System.Linq;

public class UnicodeRange
{
    public IEnumerable<int> range;
    public int start;
    public int end;

    public UnicodeRange(int startIndex, int endIndex)
    {
        start = startIndex;
        end = endIndex;
        range = Enumerable.Range(start, Count);
    }

    public int Count
    {
        get { return end - start; }
    }
}
