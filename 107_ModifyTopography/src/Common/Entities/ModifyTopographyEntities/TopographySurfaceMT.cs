/*
 * Fills the shared snapshot from a TopographySurface in one constructor pass: bounding box and
 * span, the surface's interior, boundary and full point lists, its boundary contours, a sketch
 * profile built from those contours, and the triangle index list of its mesh. The sketch profile
 * is projected to elevation zero, limited to closed loops, sorted from largest to smallest area,
 * and each loop is then flipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.IFC;
using ModifyTopography.Extensions;

namespace ModifyTopography.Common.Entities.ModifyTopographyEntities
{
    class TopographySurfaceMT : TopoElementMT
    {
        // ---- TopographySurfaceMT informations:
        public List<CurveLoop> BoundaryCurveLoops; // Returns all boundary curveloops
        public List<PolymeshFacet> PolymeshFacets; // Returns all PolymeshFacet objects


        // Ctor
        public TopographySurfaceMT(TopographySurface topographySurface)
        {
            this.BoundaryCurveLoops = new List<CurveLoop>();
            this.PolymeshFacets = new List<PolymeshFacet>();

            // Start the informations set
            // ----
            // ---- Boundary informations:
            BoundingBoxXYZ = topographySurface.get_BoundingBox(null);
            // Length is the larger of the X and Y spans, and Z is ignored; for example, a box from
            // (0,0) to (120,45) gives max(120, 45) = 120.
            this.Length = new List<double>() { Math.Abs(BoundingBoxXYZ.Max.X - BoundingBoxXYZ.Min.X), Math.Abs(BoundingBoxXYZ.Max.Y - BoundingBoxXYZ.Min.Y) }.Max(x => x);

            // ---- Get Points:
            InteriorPoints = topographySurface.GetInteriorPoints().ToList();
            BoundaryPoints = topographySurface.GetBoundaryPoints().ToList();
            Points = topographySurface.GetPoints().ToList();

            // ---- Get boundaries:
            BoundaryCurveLoops = topographySurface.GetTopographyBoundariesContours();
            // Both fields refer to the same list object, so changing the contents of one also
            // changes the other.
            this.Boundaries = this.BoundaryCurveLoops;                                  // Set Boundaries global parameter.
            // ---- Get SketchProfile:                                                   // A topography holds boundaries and a sketchprofile.
            // ---- Setting SketchProfile:
            this.SketchProfile = BoundaryCurveLoops
                .Select(x => x.Project(0))
                .Where(x => !x.IsOpen())
                .OrderByDescending(x => ExporterIFCUtils.ComputeAreaOfCurveLoops(new List<CurveLoop>() { x }))
                .ToList();
            List<CurveLoop> ordered = new List<CurveLoop>();
            // If a check or Flip throws, the catch leaves only the loops already added, and
            // SketchProfile is replaced by that possibly shorter list.
            try
            {
                foreach (CurveLoop curveLoop in this.SketchProfile)
                {
                    if (curveLoop.IsCounterclockwise(XYZ.BasisZ)) { }
                    curveLoop.Flip();
                    ordered.Add(curveLoop);
                }
            }
            catch
            {
                // failed
            }
            this.SketchProfile = ordered;
            
            
            // ---- Get PolymeshFacets.
            Mesh mesh = topographySurface.GetMesh();
            // Each mesh triangle becomes a facet of its three vertex indices, cast to int and kept
            // in triangle order; the indices refer to the mesh's own vertex list.
            this.PolymeshFacets = Enumerable.Range(0, mesh.NumTriangles)
                .Select(i => mesh.get_Triangle(i))
                .Select(x => new PolymeshFacet((int)x.get_Index(0), (int)x.get_Index(1), (int)x.get_Index(2)))
                .ToList();
        }
    }
}
