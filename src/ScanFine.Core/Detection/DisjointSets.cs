/*
 * Each index starts as its own root of size one. Find follows parent links to the root, then
 * points every node on that path straight at it. Union hangs the smaller root under the larger.
 */
namespace ScanFine.Core.Detection;

/// <summary>
/// Union–find over indices 0..n-1, with path compression and union by size.
/// </summary>
internal sealed class DisjointSets
{
	private readonly int[] _parent;
	private readonly int[] _size;

	public DisjointSets(int count)
	{
		_parent = new int[count];
		_size = new int[count];
		for (int index = 0; index < count; index++)
		{
			_parent[index] = index;
			_size[index] = 1;
		}
	}

	public int Find(int element)
	{
		int root = element;
		while (_parent[root] != root)
		{
			root = _parent[root];
		}

		while (_parent[element] != root)
		{
			int next = _parent[element];
			_parent[element] = root;
			element = next;
		}
		return root;
	}

	public void Union(int left, int right)
	{
		int leftRoot = Find(left);
		int rightRoot = Find(right);
		if (leftRoot == rightRoot)
		{
			return;
		}

		// Equal sizes keep the left root.
		if (_size[leftRoot] < _size[rightRoot])
		{
			(leftRoot, rightRoot) = (rightRoot, leftRoot);
		}

		_parent[rightRoot] = leftRoot;
		// Sizes stay accurate only at roots; absorbed roots keep stale counts.
		_size[leftRoot] += _size[rightRoot];
	}
}
