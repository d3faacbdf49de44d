using System.Threading.Tasks;

namespace ScanFine.Core.Detection;

/// <summary>
/// A flat 0/1 mask. Row-major, so <c>[y * Width + x]</c>.
/// </summary>
public sealed class BinaryMask
{
    public const byte Foreground = 1;
    public const byte Background = 0;

    public BinaryMask(int width, int height)
    {
        Width = width;
        Height = height;
        Data = new byte[width * height];
    }

    public int Width { get; }

    public int Height { get; }

    public byte[] Data { get; }

    public byte this[int x, int y]
    {
        get => Data[y * Width + x];
        set => Data[y * Width + x] = value;
    }

    public int CountForeground()
    {
        int count = 0;
        foreach (byte value in Data)
        {
            if (value == Foreground)
            {
                count++;
            }
        }
        return count;
    }

    public double ForegroundRatio => (double)CountForeground() / Data.Length;

    /// <summary>
    /// A morphological opening: <paramref name="passes"/> erosions, then as many
    /// dilations, each over a three-by-three square. Off the edge of the image counts
    /// as background. The mask itself is left unchanged.
    /// </summary>
    public BinaryMask Opened(int passes)
    {
        // Three buffers alternate between passes, so no pass reads cells it is writing.
        var horizontal = new BinaryMask(Width, Height);
        var first = new BinaryMask(Width, Height);
        var second = new BinaryMask(Width, Height);
        BinaryMask current = this;
        BinaryMask next = first;

        // Zero passes returns this mask itself, not a copy.
        for (int pass = 0; pass < passes; pass++)
        {
            current.SweepInto(horizontal, next, Erode);
            current = next;
            // Swaps between the two outputs, never touching the original mask.
            next = ReferenceEquals(next, first) ? second : first;
        }

        for (int pass = 0; pass < passes; pass++)
        {
            current.SweepInto(horizontal, next, Dilate);
            current = next;
            next = ReferenceEquals(next, first) ? second : first;
        }
        // With passes above zero, the result shares a buffer with later calls only through this
        // instance's own temporaries.
        return current;
    }

    /// <summary>
    /// Combines each cell with its left and right neighbours into <paramref name="horizontal"/>,
    /// then that result with the cells above and below into <paramref name="destination"/>.
    /// </summary>
    private void SweepInto(BinaryMask horizontal, BinaryMask destination, Func<byte, byte, byte, byte> combine)
    {
        // The horizontal pass must finish on every row before the vertical pass reads neighbouring
        // rows; the two Parallel.For calls ensure that.
        Parallel.For(0, Height, y => SweepRow(Data, horizontal.Data, y, combine));
        Parallel.For(0, Height, y => SweepColumn(horizontal.Data, destination.Data, y, combine));
    }

    /// <summary>
    /// Min keeps a cell only if all three are foreground; max sets it if any is, so a square is
    /// done as a row pass then a column pass.
    /// </summary>
    private static byte Erode(byte first, byte second, byte third) =>
        Math.Min(first, Math.Min(second, third));

    private static byte Dilate(byte first, byte second, byte third) =>
        Math.Max(first, Math.Max(second, third));

    private void SweepRow(byte[] source, byte[] destination, int y, Func<byte, byte, byte, byte> combine)
    {
        int row = y * Width;
        int last = Width - 1;
        for (int x = 0; x < Width; x++)
        {
            byte left = x > 0 ? source[row + x - 1] : Background;
            byte right = x < last ? source[row + x + 1] : Background;
            destination[row + x] = combine(left, source[row + x], right);
        }
    }

    private void SweepColumn(byte[] source, byte[] destination, int y, Func<byte, byte, byte, byte> combine)
    {
        int row = y * Width;
        // Minus one marks a missing row above or below, read as background.
        int above = y > 0 ? row - Width : -1;
        int below = y < Height - 1 ? row + Width : -1;

        for (int x = 0; x < Width; x++)
        {
            byte up = above >= 0 ? source[above + x] : Background;
            byte down = below >= 0 ? source[below + x] : Background;
            destination[row + x] = combine(up, source[row + x], down);
        }
    }
}
