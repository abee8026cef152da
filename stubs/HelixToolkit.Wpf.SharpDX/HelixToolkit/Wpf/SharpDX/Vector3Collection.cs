// HelixToolkit.Wpf.SharpDX stand-in: a list of positions.
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public class Vector3Collection : List<Vector3>
    {
        public Vector3Collection()
        {
        }

        public Vector3Collection(IEnumerable<Vector3> items) : base(items)
        {
        }
    }
}
