/*
 * Splits a binary mask into horizontal foreground runs, then uses a union–find to join runs on
 * adjacent rows that share a column. It copies the runs of the heaviest set into a fresh mask of
 * the same size. Rows are scanned in parallel into per-row slots and then concatenated top to
 * bottom. The run list is therefore sorted by row and then by start column, and the joining step
 * relies on that order.
 */
using System.Windows;

namespace ScanFine.Core.Detection;

/// <summary>
/// Finds the largest connected foreground region of a binary mask and its boundary pixels.
/// </summary>
public static class ConnectedComponent
{
	/// <summary>
	/// End is exclusive, so a run covers columns Start to End-1 of one row and Length counts its
	/// pixels.
	/// </summary>
	private readonly record struct Run(int Row, int Start, int End)
	{
		public int Length => End - Start;
	}

	/// <summary>
	/// Returns the largest 4-connected component of a mask, or null when the mask is empty.
	/// </summary>
	public static BinaryMask? Largest(BinaryMask mask)
	{
		List<Run> runs = FindRuns(mask);
		if (runs.Count == 0)
		{
			return null;
		}

		DisjointSets sets = new(runs.Count);
		JoinNeighbouringRows(runs, sets);

		int root = LargestRoot(runs, sets);
		BinaryMask keep = new(mask.Width, mask.Height);
		for (int index = 0; index < runs.Count; index++)
		{
			// Find returns the current root, so this keeps exactly the runs of the chosen
			// component.
			if (sets.Find(index) != root)
			{
				continue;
			}

			Run run = runs[index];
			int offset = run.Row * mask.Width;
			for (int x = run.Start; x < run.End; x++)
			{
				keep.Data[offset + x] = BinaryMask.Foreground;
			}
		}
		return keep;
	}

	/// <summary>
	/// Foreground pixels that touch the image border or have a background 4-neighbour, row by row.
	/// </summary>
	public static List<Point> BoundaryPoints(BinaryMask mask)
	{
		List<Point>?[] perRow = new List<Point>?[mask.Height];
		Parallel.For(0, mask.Height, y =>
		{
			List<Point>? row = null;
			for (int x = 0; x < mask.Width; x++)
			{
				if (mask[x, y] == BinaryMask.Foreground && !IsInterior(mask, x, y))
				{
					(row ??= []).Add(new Point(x, y));
				}
			}
			perRow[y] = row;
		});

		List<Point> boundary = [];
		foreach (List<Point>? row in perRow)
		{
			if (row != null)
			{
				boundary.AddRange(row);
			}
		}
		return boundary;
	}

	private static List<Run> FindRuns(BinaryMask mask)
	{
		List<Run>?[] perRow = new List<Run>?[mask.Height];
		Parallel.For(0, mask.Height, y =>
		{
			List<Run>? row = null;
			int start = -1;
			for (int x = 0; x < mask.Width; x++)
			{
				bool on = mask[x, y] == BinaryMask.Foreground;
				if (on && start < 0)
				{
					start = x;
				}
				else if (!on && start >= 0)
				{
					(row ??= []).Add(new Run(y, start, x));
					start = -1;
				}
			}

			// A run still open at the row's end is closed at Width.
			if (start >= 0)
			{
				(row ??= []).Add(new Run(y, start, mask.Width));
			}

			perRow[y] = row;
		});

		List<Run> runs = [];
		foreach (List<Run>? row in perRow)
		{
			if (row != null)
			{
				runs.AddRange(row);
			}
		}
		return runs;
	}

	private static void JoinNeighbouringRows(List<Run> runs, DisjointSets sets)
	{
		int rowStart = 0;
		for (int rowEnd = rowStart; rowEnd < runs.Count;)
		{
			int row = runs[rowEnd].Row;
			while (rowEnd < runs.Count && runs[rowEnd].Row == row)
			{
				rowEnd++;
			}

			if (rowStart == 0)
			{
				rowStart = rowEnd;
				continue;
			}

			int previousRowStart = rowStart;
			// Walks back from the current row's first run over the runs of row - 1. If the row
			// above has no runs, the range stays empty and nothing is joined.
			while (previousRowStart > 0 && runs[previousRowStart - 1].Row == row - 1)
			{
				previousRowStart--;
			}

			for (int current = rowStart; current < rowEnd; current++)
			{
				for (int previous = previousRowStart; previous < rowStart; previous++)
				{
					// Runs above are sorted by Start, so once one begins at or after this run's
					// End, no later one can overlap. For example, above [8,10) against current
					// [4,8) breaks here, because cells that touch only diagonally are not
					// 4-connected.
					if (runs[previous].Start >= runs[current].End)
					{
						break;
					}

					// Above [2,5) and current [4,8) share column 4, so they are joined.
					if (runs[previous].End > runs[current].Start)
					{
						sets.Union(current, previous);
					}
				}
			}

			rowStart = rowEnd;
		}
	}

	private static int LargestRoot(List<Run> runs, DisjointSets sets)
	{
		int[] weight = new int[runs.Count];
		for (int index = 0; index < runs.Count; index++)
		{
			// Only root indices collect weight; every other entry stays zero.
			weight[sets.Find(index)] += runs[index].Length;
		}

		int best = 0;
		for (int index = 1; index < weight.Length; index++)
		{
			// The strict comparison keeps the lowest root index when two components weigh the
			// same.
			if (weight[index] > weight[best])
			{
				best = index;
			}
		}
		return best;
	}

	private static bool IsInterior(BinaryMask mask, int x, int y)
	{
		// Pixels on the outermost rows and columns are always boundary.
		if (x == 0 || y == 0 || x == mask.Width - 1 || y == mask.Height - 1)
		{
			return false;
		}
		return mask[x - 1, y] == BinaryMask.Foreground && mask[x + 1, y] == BinaryMask.Foreground
			&& mask[x, y - 1] == BinaryMask.Foreground && mask[x, y + 1] == BinaryMask.Foreground;
	}
}
