// Stand-in for the host (Revit API): the points read from a point cloud.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.PointClouds
{
    public class PointCollection : IEnumerable<CloudPoint>
    {
        private readonly List<CloudPoint> _points;

        internal PointCollection(List<CloudPoint> points)
        {
            _points = points;
        }

        public int Count => _points.Count;

        public IEnumerator<CloudPoint> GetEnumerator() => _points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
