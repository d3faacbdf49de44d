/*
 * Tests EdgeTrim.Run: it counts matching lines from a start line, and gives null when the whole
 * limit matches.
 */
using ScanFine.Core.Detection;

namespace ScanFine.Tests;

public class EdgeTrimTests
{
    [Fact]
    public void Run_CountsMatchingLinesFromStart()
    {
        // Lines 3 and 4 match, line 5 does not.
        Assert.Equal(2, EdgeTrim.Run(10, 3, line => line < 5));
    }

    [Fact]
    public void Run_GivesNullWhenTheWholeLimitMatches()
    {
        Assert.Null(EdgeTrim.Run(4, 0, _ => true));
    }
}
