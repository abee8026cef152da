/*
 * Mutable holder for a rectangle's vertices, center, X and Y radii and their difference, plus a
 * tolerance derived from the vertices. The properties are plain stores with no checks, so callers
 * keep them consistent. Tolerance stays 0 until CalculateTolerance is called after Vertices is
 * filled.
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

        public List<XYZ> Vertices
        {
            get
            {
                return _vertices;
            }
            set
            {
                _vertices = value;
            }
        }

        public double RadiusX
        {
            get
            {
                return _radiusX;
            }
            set
            {
                _radiusX = value;
            }
        }

        public double RadiusY
        {
            get
            {
                return _radiusY;
            }
            set
            {
                _radiusY = value;
            }
        }

        public XYZ Center
        {
            get
            {
                return _center;
            }
            set
            {
                _center = value;
            }
        }

        public double DeltaRadiuses
        {
            get
            {
                return _deltaRadiuses;
            }
            set
            {
                _deltaRadiuses = value;
            }
        }

        public double Tolerance => _tolerance;

        public void CalculateTolerance()
        {
            // The side from the last vertex back to the first sets the scale: a closing side of 10
            // gives a tolerance of 0.5. This is the same one-twentieth rule as
            // CheckIfRectangleIsSquare, and it needs at least one vertex.
            _tolerance = _vertices.Last().DistanceTo(_vertices.First()) / 20;
        }
    }
}
