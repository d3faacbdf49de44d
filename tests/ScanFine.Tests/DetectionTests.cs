using ScanFine.Core.Detection;

namespace ScanFine.Tests;

public class DetectionTests
{
    /// <summary>A mask of the given size with each rectangle (x, y, width, height) filled.</summary>
    static BinaryMask Mask(int width, int height, params (int X, int Y, int Width, int Height)[] blocks)
    {
        var mask = new BinaryMask(width, height);
        foreach (var (left, top, blockWidth, blockHeight) in blocks)
        {
            for (int y = top; y < top + blockHeight; y++)
            {
                for (int x = left; x < left + blockWidth; x++)
                {
                    mask[x, y] = BinaryMask.Foreground;
                }
            }
        }
        return mask;
    }

    [Fact]
    public void Opened_RemovesASpeckAndKeepsABlock()
    {
        BinaryMask mask = Mask(20, 20, (2, 2, 2, 2), (8, 8, 8, 8));

        BinaryMask opened = mask.Opened(1);

        Assert.Equal(Mask(20, 20, (8, 8, 8, 8)).Data, opened.Data);
        // The mask itself is left as it was.
        Assert.Equal(4 + 64, mask.CountForeground());
    }

    [Fact]
    public void Largest_KeepsOnlyTheLargestRegion()
    {
        // The two parts of the larger region join through a shared column.
        BinaryMask mask = Mask(12, 10, (0, 0, 3, 3), (6, 0, 2, 4), (7, 4, 4, 4));

        BinaryMask? largest = ConnectedComponent.Largest(mask);

        Assert.Equal(Mask(12, 10, (6, 0, 2, 4), (7, 4, 4, 4)).Data, largest?.Data);
    }

    [Fact]
    public void Largest_KeepsDiagonalNeighboursApart()
    {
        // Two squares meeting only at a corner, the second the larger.
        BinaryMask mask = Mask(8, 8, (0, 0, 2, 2), (2, 2, 3, 3));

        Assert.Equal(Mask(8, 8, (2, 2, 3, 3)).Data, ConnectedComponent.Largest(mask)?.Data);
    }

    [Fact]
    public void Largest_IsNullForAnEmptyMask()
    {
        Assert.Null(ConnectedComponent.Largest(new BinaryMask(5, 5)));
    }

    [Fact]
    public void NormalizeQuarters_FoldsAnyCountIntoOneRevolution()
    {
        Assert.Equal(3, Angles.NormalizeQuarters(-1));
        Assert.Equal(1, Angles.NormalizeQuarters(5));
    }
}
