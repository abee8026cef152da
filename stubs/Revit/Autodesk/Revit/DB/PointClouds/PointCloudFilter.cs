// Stand-in for the host (Revit API): which points of a cloud are read: those on the inner side (the side the normals point to) of every plane, in model coordinates.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.PointClouds
{
    public class PointCloudFilter
    {
        private readonly List<Plane> _planes;

        internal PointCloudFilter(IEnumerable<Plane> planes)
        {
            _planes = planes.ToList();
        }

        /// <summary>Stand-in only: whether a point in model coordinates passes every plane.</summary>
        internal bool Passes(XYZ point) => _planes.All(p => p.Normal.DotProduct(point - p.Origin) >= -1e-9);
    }
}
