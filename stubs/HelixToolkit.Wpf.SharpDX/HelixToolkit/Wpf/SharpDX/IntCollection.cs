// HelixToolkit.Wpf.SharpDX stand-in: a list of indices.
using System.Collections.Generic;

namespace HelixToolkit.Wpf.SharpDX
{
    public class IntCollection : List<int>
    {
        public IntCollection()
        {
        }

        public IntCollection(IEnumerable<int> items) : base(items)
        {
        }
    }
}
