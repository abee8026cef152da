/*
 * Builds a lofted surface from a sketch mesh's splines in a conceptual mass family and returns the
 * first face of the resulting solid. Each pass over an orientation collects that orientation's
 * splines, points them all the same way along one axis, and sorts them across the loft direction.
 * It then adds boundary splines at the edges of an enlarged topography bounding box and turns
 * every spline into reference points and a curve by points. Those curves become profiles for a
 * loft form, built in a transaction that is rolled back. The loop ends at the first orientation
 * that yields a face.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using ModifyTopography.Common.Settings;

namespace ModifyTopography.Common.Entities.SketchMesh
{
    internal class SketchMesh
    {
        /// <summary>
        /// create loft 
        /// </summary>
        public Face CreateLoft(out Solid SolidGeometry, bool useSplines = false)
        {
            SolidGeometry = null;
            Face toposolidFace = null;
            // Reversing the enum values makes the passes run from the last declared orientation to
            // the first.
            var a = Enum.GetValues(typeof(MeshSegmentOrientation));
            Array.Reverse(a);
            foreach (var orientation in a)
            {
                // Once a pass has produced a face, later orientations are skipped, so
                // SolidGeometry keeps the solid from that pass.
                if (toposolidFace != null) break;
                // Every pass opens the mass family for editing again, and all reference points,
                // curves and the loft are created in that family document.
                var document = GlobalSettings.Document.EditFamily(PluginSettings.ConceptualMassFS.Family);
                var sketchMeshSplines = new List<Curve>();
                if (!useSplines)
                {
                    // With useSplines false, the profiles come from the mesh rows of the current
                    // orientation; otherwise they come from the stored HorizontalSplines or
                    // VerticalSplines lists.
                    var rows = SketchMeshRows.Where(x => x.Orientation.Equals(orientation)).ToList();
                    sketchMeshSplines = rows.Select(x => x.Spline).ToList();
                }
                else
                    sketchMeshSplines = orientation.Equals(MeshSegmentOrientation.Horizontal) ? HorizontalSplines : VerticalSplines;
                // Each spline's endpoints are projected onto the Y axis for vertical passes or the
                // X axis otherwise. If the start projects farther than the end, the spline is
                // reversed. For example, a vertical spline running from y=10 to y=2 gives
                // param0=10 and param1=2, so it is flipped to run from 2 to 10.
                var baseLine = Line.CreateUnbound(XYZ.Zero, orientation.Equals(MeshSegmentOrientation.Vertical) ? XYZ.BasisY : XYZ.BasisX);
                var newSplines = new List<Curve>();
                foreach (var sketchMeshSpline in sketchMeshSplines)
                {
                    var spline = sketchMeshSpline.Clone();
                    var param0 =  baseLine.Project(sketchMeshSpline.GetEndPoint(0)).Parameter;
                    var param1 = baseLine.Project(sketchMeshSpline.GetEndPoint(1)).Parameter;
                    if (param0 > param1)
                        spline  =sketchMeshSpline.CreateReversed();
                    newSplines.Add(spline);
                }
                sketchMeshSplines = newSplines;
                // Profiles are ordered by where their normalized midpoint projects onto the
                // perpendicular axis, so the loft passes through them in sequence.
                var loftDirectionLine = Line.CreateUnbound(XYZ.Zero, orientation.Equals(MeshSegmentOrientation.Vertical) ? XYZ.BasisX : XYZ.BasisY);
                sketchMeshSplines = sketchMeshSplines.OrderBy(x => loftDirectionLine.Project(x.Evaluate(0.5, true)).Parameter).ToList();
                const int extended = 1;
                var boundingBox = new BoundingBoxXYZ();
                // The box comes from the topography surface or, failing that, the toposolid, and
                // is widened by 1 unit on each side in X and Y. If neither element is valid, the
                // default-constructed box is used.
                if (ModifyTopographyEntities.TopoContainer.TopographySurface?.IsValidObject == true)
                    boundingBox = ModifyTopographyEntities.TopoContainer.TopographySurface.get_BoundingBox(null);
                else if (ModifyTopographyEntities.TopoContainer.Toposolid?.IsValidObject == true)
                    boundingBox = ModifyTopographyEntities.TopoContainer.Toposolid.get_BoundingBox(null);
                var minX = boundingBox.Min.X - extended;
                var maxX = boundingBox.Max.X + extended;
                var minY = boundingBox.Min.Y - extended;
                var maxY = boundingBox.Max.Y + extended;
                if (orientation.Equals(MeshSegmentOrientation.Vertical))
                {
                    // The leading boundary keeps grid-boundary intersection points whose X lies
                    // between minX and the first profile's start X. It moves them onto x=minX,
                    // keeping their Y and Z, and sorts them by Y.
                    var ps = EditingSettings.GridSettings.IntersectionBoundaryAndGrid
                        .Where(x => minX <= x.X && x.X <= sketchMeshSplines.First().GetEndPoint(0).X)
                        .Select(x => new XYZ(minX, x.Y, x.Z))
                        .OrderBy(x => x.Y)
                        .DistinctXYZ(9);
                    // If the spline cannot be created, the exception is swallowed and the loft
                    // simply has no profile on that side.
                    try
                    {
                        var spline = HermiteSpline.Create(ps, false);
                        sketchMeshSplines.Insert(0, spline);
                    }
                    catch { }
                    // The trailing boundary does the same between the last profile's start X and
                    // maxX and is appended at the end. Inserting at index 0 above does not change
                    // which profile is last.
                    var ps1 = EditingSettings.GridSettings.IntersectionBoundaryAndGrid
                        .Where(x => sketchMeshSplines.Last().GetEndPoint(0).X <= x.X && x.X <= maxX)
                        .Select(x => new XYZ(maxX, x.Y, x.Z))
                        .OrderBy(x => x.Y)
                        .DistinctXYZ(9);
                    try
                    {
                        var spline1 = HermiteSpline.Create(ps1, false);
                        sketchMeshSplines.Add(spline1);
                    }
                    catch { }
                }
                else
                {
                    // For the other orientation the boundaries run along y=minY and y=maxY and are
                    // sorted by X.
                    var ps1 = EditingSettings.GridSettings.IntersectionBoundaryAndGrid
                        .Where(x => minY <= x.Y && x.Y <= sketchMeshSplines.First().GetEndPoint(0).Y)
                        .Select(x => new XYZ(x.X, minY, x.Z))
                        .OrderBy(x => x.X)
                        .DistinctXYZ(9);
                    try
                    {
                        var spline1 = HermiteSpline.Create(ps1, false);
                        sketchMeshSplines.Insert(0, spline1);
                    }
                    catch { }

                    var ps2 = EditingSettings.GridSettings.IntersectionBoundaryAndGrid
                        .Where(x => sketchMeshSplines.Last().GetEndPoint(0).Y <= x.Y && x.Y <= maxY)
                        .Select(x => new XYZ(x.X, maxY, x.Z))
                        .OrderBy(x => x.X)
                        .DistinctXYZ(9);
                    try
                    {
                        var spline2 = HermiteSpline.Create(ps2, false);
                        sketchMeshSplines.Add(spline2);
                    }
                    catch { }
                }
                // The transaction is always rolled back, so the family is left unchanged. Only the
                // cloned solid outlives it.
                using (var transaction = new Transaction(document))
                {
                    transaction.Start("Create loft geometry");
                    var sketchMeshPolygon = new ReferenceArrayArray();
                    foreach (var sketchMeshSpline in sketchMeshSplines)
                    {
                        // Each profile is divided at the grid size, then near-coincident points
                        // are filtered and duplicates removed before reference points are created.
                        var sketchMeshPoints = sketchMeshSpline.Divide(EditingSettings.GridSettings.GridSize).ToList();
                        sketchMeshPoints = PointFunctions.GeneralPointFiltering(sketchMeshPoints, 0.0032808398950131233).DistinctXYZ(9);
                        var referencePointArray = new ReferencePointArray();

                        foreach (var point in sketchMeshPoints)
                        {
                            var referencePoint = document.FamilyCreate.NewReferencePoint(point);
                            referencePointArray.Append(referencePoint);
                        }
                        try
                        {
                            // A spline whose points cannot form a curve by points is left out of
                            // the profile array.
                            var arc = document.FamilyCreate.NewCurveByPoints(referencePointArray);
                            var arr = new ReferenceArray();
                            arr.Append(arc.GeometryCurve.Reference);
                            sketchMeshPolygon.Append(arr);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    try
                    {
                        // The true argument requests a solid loft form. References are computed so
                        // the geometry can be read back from the form.
                        var loft = document.FamilyCreate.NewLoftForm(true, sketchMeshPolygon);
                        var geo = loft.get_Geometry(new Options { ComputeReferences = true, IncludeNonVisibleObjects = true });
                        // The first solid in the loft geometry is cloned so it stays usable after
                        // the rollback.
                        SolidGeometry = SolidUtils.Clone(geo.Where(x => x is Solid).Cast<Solid>().FirstOrDefault());
                        if (SolidGeometry != null)
                            toposolidFace = SolidGeometry.Faces.Cast<Face>().FirstOrDefault();
                    }
                    catch { }
                    transaction.RollBack();
                }
            }
            return toposolidFace;
        }

        public DirectShape DirectShapeSegments = null;
        public DirectShape DirectShapeConnectionLines = null;
        public List<List<FamilyInstance>> Connections = new List<List<FamilyInstance>>();
        public SketchGridGenerator SketchGridGenerator = null;
        public List<Line> GridLines = new List<Line>();
        /// <summary>
        /// Source of the loft profiles when CreateLoft runs without splines; each row has an
        /// orientation and a spline.
        /// </summary>
        public List<SketchMeshRow> SketchMeshRows = new List<SketchMeshRow>();
        /// <summary>
        /// Source of the loft profiles when CreateLoft runs with useSplines set.
        /// </summary>
        public List<Curve> HorizontalSplines = new List<Curve>();
        public List<Curve> VerticalSplines = new List<Curve>();
        public List<EditPoint> InteriorEditPoints = new List<EditPoint>();
        public List<EditPoint> ExteriorEditPoints = new List<EditPoint>();
        public List<XYZ> InteriorPoints = new List<XYZ>();
        public List<XYZ> ExteriorPoints = new List<XYZ>();
    }
}
