/*
 * Fills the shared snapshot from a generic element treated as a toposolid: its type and level,
 * bounding box and span, points from the slab shape editor, boundary contours from the host
 * object, and its sketch profile. Vertices are split by vertex type into interior and boundary
 * sets, and Points is their concatenation with the interior points first. ShowInfo summarizes the
 * captured values in a task dialog.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ModifyTopography.Extensions;
using ModifyTopography.Geometry;

namespace ModifyTopography.Common.Entities.ModifyTopographyEntities
{
    class ToposolidMT : TopoElementMT
    {
        // ---- ModifyTopographyTopoElement informations:
        public ElementType ToposolidType;
        public Level Level;

        // Ctor - Use Generic Element interface.
        public ToposolidMT(Element topoSolid)
        {
            this.ToposolidType = null;
            this.Level = null;

            // Both lookups use as-casts, so a missing type or level leaves the field null instead
            // of throwing.
            this.ToposolidType = topoSolid.Document.GetElement(topoSolid.GetTypeId()) as ElementType;
            this.Level = topoSolid.Document.GetElement(topoSolid.LevelId) as Level;

            // Start the informations set
            // ----
            // ---- Boundary informations:
            this.BoundingBoxXYZ = topoSolid.get_BoundingBox(null);
            // Same rule as the surface reader: the larger of the box's X and Y spans.
            this.Length = new List<double>() { System.Math.Abs(BoundingBoxXYZ.Max.X - BoundingBoxXYZ.Min.X), System.Math.Abs(BoundingBoxXYZ.Max.Y - BoundingBoxXYZ.Min.Y) }.Max(x => x);

            // ---- Get Points:
            List<SlabShapeVertex> slabShapeVertices = (topoSolid as Toposolid)?.GetSlabShapeEditor().SlabShapeVertices
                .Cast<SlabShapeVertex>().ToList() ?? new List<SlabShapeVertex>();

            // If the element is not a Toposolid, the vertex list is empty and all three point
            // lists end up empty. Corner and Edge vertices both count as boundary points, while
            // any other vertex type lands in neither list.
            this.InteriorPoints = slabShapeVertices.Where(x => x.VertexType.Equals(SlabShapeVertexType.Interior)).Select(x => x.Position).ToList();
            this.BoundaryPoints = slabShapeVertices.Where(x => x.VertexType.Equals(SlabShapeVertexType.Corner) || x.VertexType.Equals(SlabShapeVertexType.Edge)).Select(x => x.Position).ToList();


            this.Points = new List<XYZ>();
            this.Points.AddRange(this.InteriorPoints);
            this.Points.AddRange(this.BoundaryPoints);


            // ---- Get boundaries and sketch profile from CurveLoop:
            // ---- Boundaries:
            this.Boundaries = HostObjectFunctions.GetBoundaryContours(topoSolid as HostObject);
            // ---- SketchProfile:
            this.SketchProfile = topoSolid.GetSketchProfile();
        }

        public void ShowInfo()
        {
            StringBuilder sb = new StringBuilder();

            // ToposolidType and Level are dereferenced directly, so both constructor lookups must
            // have found their elements.
            sb.AppendLine("ToposolidType: " + ToposolidType.Name);
            sb.AppendLine("Level: " + Level.Name);
            sb.AppendLine($"Length: {Length}");
            sb.AppendLine($"Points: {Points.Count}");
            sb.AppendLine($"InteriorPoints: {InteriorPoints.Count}");
            sb.AppendLine($"BoundaryPoints: {BoundaryPoints.Count}");
            // The line labelled BoundaryCurveLoops reports the sketch profile count, not the
            // Boundaries count.
            sb.AppendLine($"BoundaryCurveLoops: {SketchProfile.Count}");

            TaskDialog.Show(MLService.Translate("txNameModifyTopography"), sb.ToString());
        }
    }
}
