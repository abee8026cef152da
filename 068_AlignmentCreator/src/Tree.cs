/*
 * Holds a root TreeNode at level 0. The root carries a transformation and the per-node limits on
 * entry count and depth. Each entry is a Bounds that pairs an index with a min-max interval.
 */
using System.Collections.Generic;

internal sealed class Tree
{
    private readonly TreeNode _root;
    private int _count = 0;

    public Tree(Transformation transform, int maxEntries = 10, int maxLevel = 8)
    {
        _root = new TreeNode(transform, 0, maxEntries, maxLevel);
    }

    private sealed class TreeNode
    {
        public Transformation transform;
        public List<Bounds> entries;
        /// <summary>
        /// Not assigned by the constructor, so a new node has no children array.
        /// </summary>
        public TreeNode[] children;
        public int level;
        private readonly int _maxEntries;
        private readonly int _maxLevel;

        public TreeNode(Transformation transform, int level, int maxEntries, int maxLevel)
        {
            this.transform = transform;
            this.level = level;
            _maxEntries = maxEntries;
            _maxLevel = maxLevel;
            entries = new List<Bounds>();
        }
    }

    public sealed class Bounds
    {
        private readonly double _min;
        private readonly double _max;
        private readonly int _index;

        /// <summary>
        /// Stores min and max as given, without ordering them.
        /// </summary>
        public Bounds(int index, double min, double max)
        {
            _index = index;
            _min = min;
            _max = max;
        }
    }
}
