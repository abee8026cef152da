// Stand-in for the host (Revit API): a toposolid: its sketch loops extruded down from its level by its type's thickness, with the parameters bound to its category.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Toposolid : HostObject
    {
        private SlabShapeEditor _slabShapeEditor;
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

        public static Toposolid Create(Document document, IList<CurveLoop> profileLoops, ElementId typeId, ElementId levelId)
        {
            if (!document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (!(document.GetElement(typeId) is ToposolidType))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a toposolid type.");
            var toposolid = document.AddElement(new Toposolid(profileLoops) { TypeId = typeId, LevelId = levelId });
            toposolid.AddParameter(new Parameter(new InternalDefinition("Existing", BuiltInParameter.HOST_COMPARISON_AREAS_ID), StorageType.ElementId));
            foreach (var definition in document.ParameterBindings.DefinitionsFor(BuiltInCategory.OST_Toposolid).OfType<ExternalDefinition>())
            {
                var dataType = definition.GetDataType();
                var storage = dataType.Equals(SpecTypeId.Volume) ? StorageType.Double : dataType.Equals(SpecTypeId.String.Text) ? StorageType.String : StorageType.Integer;
                toposolid.AddParameter(new Parameter(definition, storage) { GUID = definition.GUID, Id = document.Elements.OfType<SharedParameterElement>().FirstOrDefault(x => x.GuidValue == definition.GUID)?.Id ?? ElementId.InvalidElementId });
            }
            return toposolid;
        }

        public SlabShapeEditor GetSlabShapeEditor() => _slabShapeEditor ?? (_slabShapeEditor = new SlabShapeEditor(() =>
        {
            double top = (Document.GetElement(LevelId) as Level)?.Elevation ?? 0;
            return Profile.SelectMany(l => l).Select(c => c.GetEndPoint(0)).Select(p => new XYZ(p.X, p.Y, top));
        }));

        /// <summary>Stand-in only: the boundary loops the element was drawn from.</summary>
        public IList<CurveLoop> Profile { get; }
        public ElementId SketchId => Document.Elements.OfType<Sketch>().FirstOrDefault(s => s.OwnerId == Id)?.Id ?? ElementId.InvalidElementId;
    }
}
