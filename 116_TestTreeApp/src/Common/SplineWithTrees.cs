/*
 * Holds an id, a tree list that starts empty, and a separate string of trees.
 */
using System.Collections.Generic;
using System.Linq;

namespace TestTreeApp.Common
{
    public class SplineWithTrees
    {
        public SplineWithTrees()
        {
            Trees = new List<string>();
        }

        public string Id { get; set; }

        public List<string> Trees { get; set; }

        public string StrTrees { get; set; }

        public override string ToString()
        {
            // Sorting makes the text ignore insertion order, so [b, a] and [a, b] join the same
            // way.
            var str = string.Join(StringTable.fc(299043771), Trees.OrderBy(x => x));
            return str;
        }
    }
}
