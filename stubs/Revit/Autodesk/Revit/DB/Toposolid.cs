// Stand-in for the host (Revit API): a toposolid: its sketch loops extruded down from its level by its type's thickness, with its shape points and the parameters bound to its category.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Toposolid : HostObject
    {
        private readonly List<ElementId> _excavatedBy = new List<ElementId>();

        /// <summary>An element cuts a toposolid once: a solid-bearing element other than itself that does not cut it yet.</summary>
        public bool CanBeExcavatedBy(ElementId elementId) => elementId != Id && !_excavatedBy.Contains(elementId) && Document?.GetElement(elementId) != null;

        public void ExcavateBy(ElementId elementId)
        {
            if (!CanBeExcavatedBy(elementId)) throw new Autodesk.Revit.Exceptions.ArgumentException("The element can not excavate this toposolid.");
            _excavatedBy.Add(elementId);
        }

        public IList<ToposolidIntersectingElementData> GetIntersectingElementData() =>
            _excavatedBy.Select(id => new ToposolidIntersectingElementData(id, IntersectionType.ExcavatedBy)).ToList();

        private Toposolid(IList<CurveLoop> loops)
        {
            Profile = loops.ToList();
            Category = new Category(BuiltInCategory.OST_Toposolid);
        }

        /// <summary>Stand-in only: the solid of the toposolid, its loops extruded down from the level by the type's width.</summary>
        internal override IEnumerable<GeometryObject> BuildGeometry()
        {
            double top = (Document.GetElement(LevelId) as Level)?.Elevation ?? 0;
            double width = (Document.GetElement(GetTypeId()) as ToposolidType)?.GetCompoundStructure()?.GetWidth() ?? 1;
            var loops = Profile.Select(l => CurveLoop.CreateViaTransform(l, Transform.CreateTranslation(XYZ.BasisZ * (top - width - l.First().GetEndPoint(0).Z)))).ToList();
            return new[] { GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, width) };
        }

        public static Toposolid Create(Document document, IList<CurveLoop> profileLoops, ElementId typeId, ElementId levelId) =>
            Create(document, profileLoops, new List<XYZ>(), typeId, levelId);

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
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (!(document.GetElement(topoTypeId) is ToposolidType))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a toposolid type.");
            var toposolid = new Toposolid(profiles) { TypeId = topoTypeId, LevelId = levelId };
            var thickness = (document.GetElement(topoTypeId) as HostObjAttributes)?.GetCompoundStructure()?.GetWidth() ?? 1.0;
            toposolid.SetProfile(document, profiles, thickness > 0 ? thickness : 1.0);
            toposolid.AddParameter(new Parameter(new InternalDefinition("Existing", BuiltInParameter.HOST_COMPARISON_AREAS_ID), StorageType.ElementId));
            toposolid.AddParameter(new Parameter(new InternalDefinition("Height Above Level", BuiltInParameter.TOPOSOLID_HEIGHTABOVELEVEL_PARAM), StorageType.Double)).Set(0.0);
            toposolid.AddParameter(new Parameter(new InternalDefinition("Thickness", BuiltInParameter.TOPOSOLID_THICKNESS), StorageType.Double)).Set(thickness);
            foreach (var definition in document.ParameterBindings.DefinitionsFor(BuiltInCategory.OST_Toposolid).OfType<ExternalDefinition>())
            {
                var dataType = definition.GetDataType();
                var storage = dataType.Equals(SpecTypeId.Volume) ? StorageType.Double : dataType.Equals(SpecTypeId.String.Text) ? StorageType.String : StorageType.Integer;
                toposolid.AddParameter(new Parameter(definition, storage) { GUID = definition.GUID, Id = document.Elements.OfType<SharedParameterElement>().FirstOrDefault(x => x.GuidValue == definition.GUID)?.Id ?? ElementId.InvalidElementId });
            }
            var editor = toposolid.GetSlabShapeEditor();
            foreach (var point in points)
                editor.DrawPoint(point);
            return toposolid;
        }

        /// <summary>A toposolid of the surface's points (see Create from points).</summary>
        public static Toposolid CreateFromTopographySurface(Document document, ElementId topoSurfaceId, ElementId topoTypeId, ElementId levelId) =>
            Create(document, (document.GetElement(topoSurfaceId) as Architecture.TopographySurface)?.GetPoints() ?? throw new Autodesk.Revit.Exceptions.ArgumentException("The element is not a topography surface."), topoTypeId, levelId);

        public SlabShapeEditor GetSlabShapeEditor() => GetSlabShapeEditorOfHost();

        /// <summary>The toposolids divided from this one.</summary>
        public IList<ElementId> GetSubDivisionIds() =>
            Document.Elements.OfType<Toposolid>().Where(t => t.HostTopoId == Id).Select(t => t.Id).ToList();

        /// <summary>A toposolid of this one's type and level on the loops, divided from this one.</summary>
        public Toposolid CreateSubDivision(Document document, IList<CurveLoop> curveLoops)
        {
            var subDivision = Create(document, curveLoops, TypeId, LevelId);
            subDivision.HostTopoId = Id;
            return subDivision;
        }

        /// <summary>Takes off the given percentage of the drawn shape points, those nearest the average elevation (the least marked) first.</summary>
        public void Simplify(double percentage)
        {
            var editor = GetSlabShapeEditor();
            var drawn = editor.SlabShapeVertices.Cast<SlabShapeVertex>().Where(v => v.VertexType == SlabShapeVertexType.Interior).ToList();
            if (drawn.Count == 0)
                return;
            var average = drawn.Average(v => v.Position.Z);
            foreach (var vertex in drawn.OrderBy(v => System.Math.Abs(v.Position.Z - average)).Take((int)(drawn.Count * percentage / 100)).ToList())
                editor.DeletePoint(vertex);
        }

        /// <summary>The toposolid this one was divided from, or none.</summary>
        public ElementId HostTopoId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Whether the toposolid may be edited (its shape is not driven by something else).</summary>
        public bool IsModifiable { get; set; } = true;

        /// <summary>Stand-in only: the boundary loops the element was drawn from.</summary>
        public IList<CurveLoop> Profile { get; }

        public ElementId SketchId => SketchIdOfHost;

        /// <summary>Each loop cuts out a new toposolid of its own; the original stays as the rest. Returns the ids of all the pieces.</summary>
        public IList<ElementId> Split(IList<CurveLoop> curveLoops)
        {
            var ids = new List<ElementId> { Id };
            foreach (var loop in curveLoops)
                ids.Add(Create(Document, new List<CurveLoop> { loop }, TypeId, LevelId).Id);
            return ids;
        }

        /// <summary>Stand-in only: moves the loops, the sketch and the shape points by the transform, as the host does when the toposolid is rotated.</summary>
        internal void TransformShape(Transform transform)
        {
            for (int i = 0; i < Profile.Count; i++)
                Profile[i] = CurveLoop.CreateViaTransform(Profile[i], transform);
            if (Document.GetElement(SketchIdOfHost) is Sketch sketch)
                foreach (CurveArray loop in sketch.Profile)
                    for (int i = 0; i < loop.Count; i++)
                        loop[i] = loop[i].CreateTransformed(transform);
            foreach (var vertex in GetSlabShapeEditor().SlabShapeVertices)
                vertex.Position = transform.OfPoint(vertex.Position);
            ResetGeometry();
        }
    }
}
