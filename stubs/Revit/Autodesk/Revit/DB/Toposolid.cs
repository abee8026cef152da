// Stand-in for the host (Revit API): a toposolid, made from its sketch loops and shape points.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Toposolid : HostObject
    {
        public static Toposolid Create(Document document, IList<CurveLoop> profiles, ElementId topoTypeId, ElementId levelId) =>
            Create(document, profiles, new List<XYZ>(), topoTypeId, levelId);

        /// <summary>The loop is the plan outline of the points (their bounding rectangle at the lowest point).</summary>
        public static Toposolid Create(Document document, IList<XYZ> points, ElementId topoTypeId, ElementId levelId)
        {
            var z = points.Min(p => p.Z);
            var corners = new[] { new XYZ(points.Min(p => p.X), points.Min(p => p.Y), z), new XYZ(points.Max(p => p.X), points.Min(p => p.Y), z), new XYZ(points.Max(p => p.X), points.Max(p => p.Y), z), new XYZ(points.Min(p => p.X), points.Max(p => p.Y), z) };
            var loop = CurveLoop.Create(Enumerable.Range(0, 4).Select(i => (Curve)Line.CreateBound(corners[i], corners[(i + 1) % 4])).ToList());
            return Create(document, new List<CurveLoop> { loop }, points, topoTypeId, levelId);
        }

        public static Toposolid Create(Document document, IList<CurveLoop> profiles, IList<XYZ> points, ElementId topoTypeId, ElementId levelId)
        {
            var toposolid = new Toposolid { TypeId = topoTypeId, LevelId = levelId };
            toposolid.AddParameter(new Parameter(new InternalDefinition("Height Above Level", BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM), StorageType.Double)).Set(0.0);
            var thickness = (document.GetElement(topoTypeId) as HostObjAttributes)?.GetCompoundStructure()?.GetWidth() ?? 1.0;
            toposolid.AddParameter(new Parameter(new InternalDefinition("Thickness", BuiltInParameter.TOPOSOLID_THICKNESS), StorageType.Double)).Set(thickness);
            toposolid.SetProfile(document, profiles, thickness > 0 ? thickness : 1.0);
            var editor = toposolid.GetSlabShapeEditor();
            foreach (var point in points)
                editor.DrawPoint(point);
            return toposolid;
        }

        public SlabShapeEditor GetSlabShapeEditor() => GetSlabShapeEditorOfHost();

        public ElementId SketchId => SketchIdOfHost;

        /// <summary>Each loop cuts out a new toposolid of its own; the original stays as the rest. Returns the ids of all the pieces.</summary>
        public IList<ElementId> Split(IList<CurveLoop> curveLoops)
        {
            var ids = new List<ElementId> { Id };
            foreach (var loop in curveLoops)
                ids.Add(Create(Document, new List<CurveLoop> { loop }, TypeId, LevelId).Id);
            return ids;
        }
    }
}
