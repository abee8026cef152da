// HelixToolkit.Wpf.SharpDX stand-in: a geometry: its positions and the indices that join them; its bound holds the positions.
using System.Linq;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    public abstract class Geometry3D
    {
        public virtual BoundingBox Bound => Positions == null || Positions.Count == 0 ? new BoundingBox() : BoundingBox.FromPoints(Positions.ToArray());

        public IntCollection Indices { get; set; } = new IntCollection();

        public Vector3Collection Positions { get; set; } = new Vector3Collection();

        /// <summary>Empties the positions and indices.</summary>
        public virtual void ClearAllGeometryData()
        {
            Positions?.Clear();
            Indices?.Clear();
        }
    }
}
