// Stand-in for the host (Revit API): a floor drawn from boundary loops: its sketch and its slab, held as an element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Floor : CeilingAndFloor
    {
        public static Floor Create(Document document, IList<CurveLoop> profile, ElementId floorTypeId, ElementId levelId)
        {
            var floor = new Floor { Profile = profile.ToList(), TypeId = floorTypeId, LevelId = levelId };
            var thickness = (document.GetElement(floorTypeId) as HostObjAttributes)?.GetCompoundStructure()?.GetWidth() ?? 1.0;
            floor.SetProfile(document, profile, thickness > 0 ? thickness : 1.0);
            floor.AddParameter(new Parameter(new InternalDefinition("Height Offset From Level", BuiltInParameter.FLOOR_HEIGHTABOVELEVEL_PARAM), StorageType.Double)).Set(0.0);
            return floor;
        }

        public FloorType FloorType => Document?.GetElement(GetTypeId()) as FloorType;

        public SlabShapeEditor GetSlabShapeEditor() => GetSlabShapeEditorOfHost();

        /// <summary>Stand-in only: the boundary loops the element was drawn from.</summary>
        public IList<CurveLoop> Profile { get; private set; }

        public ElementId SketchId => SketchIdOfHost;

        public SlabShapeEditor SlabShapeEditor => GetSlabShapeEditor();
    }
}
