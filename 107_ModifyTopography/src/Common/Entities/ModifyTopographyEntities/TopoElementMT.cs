/*
 * Holds the geometry snapshot shared by the surface and toposolid readers: a bounding box and its
 * larger horizontal span, points split into interior and boundary sets, and boundary and
 * sketch-profile curve loops.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ModifyTopography.Common.Entities.ModifyTopographyEntities
{
    class TopoElementMT
    {
        // ---- General informations:
        public double Length = 0;
        public BoundingBoxXYZ BoundingBoxXYZ = null;

        // ---- Point informations:
        public List<XYZ> Points = new List<XYZ>();
        public List<XYZ> InteriorPoints = new List<XYZ>();
        public List<XYZ> BoundaryPoints = new List<XYZ>();

        // ---- Boundary contours informations:
        public List<CurveLoop> SketchProfile = new List<CurveLoop>();
        public List<CurveLoop> Boundaries = new List<CurveLoop>();

        // Ctor
        public TopoElementMT()
        {
        }
    }
}
