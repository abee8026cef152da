// Stand-in for the host (Revit API): a floor drawn from boundary loops, held as an element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Floor : HostObject
    {
        private SlabShapeEditor _slabShapeEditor;
        /// <summary>Stand-in only: the solid of the floor, its loops extruded down by the type's width (1 without one).</summary>
        internal override IEnumerable<GeometryObject> BuildGeometry()
        {
            double width = (Document?.GetElement(GetTypeId()) as HostObjAttributes)?.GetCompoundStructure()?.GetWidth() ?? 1;
            var loops = Profile.Select(l => CurveLoop.CreateViaTransform(l, Transform.CreateTranslation(-XYZ.BasisZ * width))).ToList();
            return new[] { GeometryCreationUtilities.CreateExtrusionGeometry(loops, XYZ.BasisZ, width) };
        }
        public static Floor Create(Document document, IList<CurveLoop> profile, ElementId typeId, ElementId levelId)
        {
            return document.AddElement(new Floor { Profile = profile.ToList(), TypeId = typeId, LevelId = levelId });
        }

        public SlabShapeEditor GetSlabShapeEditor() => _slabShapeEditor ?? (_slabShapeEditor = new SlabShapeEditor(() => Profile.SelectMany(l => l).Select(c => c.GetEndPoint(0))));

        /// <summary>Stand-in only: the boundary loops the element was drawn from.</summary>
        public IList<CurveLoop> Profile { get; private set; }
        public ElementId SketchId => Document.Elements.OfType<Sketch>().FirstOrDefault(s => s.OwnerId == Id)?.Id ?? ElementId.InvalidElementId;
        public SlabShapeEditor SlabShapeEditor => GetSlabShapeEditor();
    }
}
