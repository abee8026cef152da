// Stand-in for the host (Revit API): a railing along a path of curves, of a railing type, maybe hosted by a floor, toposolid or wall.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class Railing : Element
    {
        private List<Curve> _path = new List<Curve>();

        /// <summary>A railing of the type along the path, at the level, with its placement offset parameter (0).</summary>
        public static Railing Create(Document document, CurveLoop curveLoop, ElementId railingTypeId, ElementId baseLevelId)
        {
            if (!IsValidPathForRailing(curveLoop))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve loop is not a valid railing path.");
            if (!(document.GetElement(railingTypeId) is RailingType))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a railing type.");
            var railing = new Railing { TypeId = railingTypeId, LevelId = baseLevelId ?? ElementId.InvalidElementId, _path = curveLoop.ToList() };
            railing.AddParameter(new Parameter(new InternalDefinition("Offset from Path", BuiltInParameter.STAIRS_RAILING_PLACEMENT_OFFSET), StorageType.Double)).Set(0.0);
            return document.AddElement(railing);
        }

        public IList<Curve> GetPath() => _path.ToList();

        public ElementId HostId { get; set; } = ElementId.InvalidElementId;

        /// <summary>A path of at least one curve whose curves meet only where one ends and the next starts.</summary>
        public static bool IsValidPathForRailing(CurveLoop curveLoop)
        {
            var curves = curveLoop?.ToList() ?? new List<Curve>();
            if (curves.Count == 0)
                return false;
            for (int i = 0; i < curves.Count; i++)
                for (int j = i + 2; j < curves.Count; j++)
                    if (!(i == 0 && j == curves.Count - 1 && !curveLoop.IsOpen()) && curves[i].Intersect(curves[j]) != SetComparisonResult.Disjoint)
                        return false;
            return true;
        }

        /// <summary>Floors, toposolids and walls can host a railing.</summary>
        public bool RailingCanBeHostedByElement(ElementId hostId) => Document?.GetElement(hostId) is HostObject;
    }
}
