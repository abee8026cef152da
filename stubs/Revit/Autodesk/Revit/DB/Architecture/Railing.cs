// Stand-in for the host (Revit API): a railing along a path of curves, of a railing type, maybe hosted by a floor, toposolid or wall; its path's curves are its sketch lines.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class Railing : Element
    {
        private List<Curve> _path = new List<Curve>();

        /// <summary>A railing of the type along the path, at the level, with its comments and its placement offset parameter (0).</summary>
        public static Railing Create(Document document, CurveLoop curveLoop, ElementId railingTypeId, ElementId baseLevelId)
        {
            if (!IsValidPathForRailing(curveLoop))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The curve loop is not a valid railing path.");
            if (!(document.GetElement(railingTypeId) is RailingType))
                throw new Autodesk.Revit.Exceptions.ArgumentException("The type is not a railing type.");
            var railing = document.AddElement(new Railing { TypeId = railingTypeId, LevelId = baseLevelId ?? ElementId.InvalidElementId });
            railing.AddParameter(new Parameter(new InternalDefinition("Comments", BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS), StorageType.String));
            railing.AddParameter(new Parameter(new InternalDefinition("Offset from Path", BuiltInParameter.STAIRS_RAILING_PLACEMENT_OFFSET), StorageType.Double)).Set(0.0);
            railing.SetPath(curveLoop);
            return railing;
        }

        public void Flip() => Flipped = !Flipped;

        public bool Flipped { get; private set; }

        public IList<Curve> GetPath() => _path.ToList();

        public bool HasHost => HostId != null && HostId != ElementId.InvalidElementId;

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

        /// <summary>The path's curves replace the railing's sketch lines.</summary>
        public void SetPath(CurveLoop curveLoop)
        {
            _path = curveLoop.ToList();
            var oldLines = Document.Elements.OfType<CurveElement>().Where(c => c.DependsOnId == Id).Select(c => c.Id).ToList();
            if (oldLines.Any())
                Document.Delete(oldLines);
            foreach (var curve in _path)
                Document.AddElement(new CurveElement { GeometryCurve = curve, DependsOnId = Id, Category = new Category(BuiltInCategory.OST_Sketch) });
        }

        /// <summary>The railing's top rail (invalid when it has none).</summary>
        public ElementId TopRail { get; set; } = ElementId.InvalidElementId;
    }
}
