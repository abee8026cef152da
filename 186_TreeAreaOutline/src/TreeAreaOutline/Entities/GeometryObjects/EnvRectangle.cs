/*
 * Carries a rectangle outline's vertices, center, half-widths and a radius difference, plus a
 * tolerance that is worked out from the vertices on request.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace TreeAreaOutline.Entities.GeometryObjects
{
    public class EnvRectangle
    {
        private List<XYZ> _vertices;
        private double _radiusX;
        private double _radiusY;
        private XYZ _center;
        private double _deltaRadiuses;
        private double _tolerance;

        public EnvRectangle()
        {
            _vertices = new List<XYZ>();
            _radiusX = 0;
            _radiusY = 0;
            _center = XYZ.Zero;
            _deltaRadiuses = 0;
        }

        public List<XYZ> Vertices { get => _vertices; set => _vertices = value; }

        public double RadiusX { get => _radiusX; set => _radiusX = value; }
        public double RadiusY { get => _radiusY; set => _radiusY = value; }
        public XYZ Center { get => _center; set => _center = value; }
        public double DeltaRadiuses { get => _deltaRadiuses; set => _deltaRadiuses = value; }
        public double Tolerance => _tolerance;

        /// <summary>
        /// Sets Tolerance to one twentieth of the closing edge, from the last vertex to the first,
        /// so a 10-unit edge gives 0.5. Until this is called Tolerance stays 0, and an empty
        /// Vertices list makes Last throw.
        /// </summary>
        public void CalculateTolerance()
        {
            _tolerance = _vertices.Last().DistanceTo(_vertices.First()) / 20;
        }
    }
}
