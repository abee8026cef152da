// Stand-in for the host (Revit API): a railing, maybe hosted by a floor or toposolid; it runs along a path, whose curves are its sketch lines.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class Railing : Element
    {
        private List<Curve> _path = new List<Curve>();

        public static Railing Create(Document document, CurveLoop curveLoop, ElementId railingTypeId, ElementId baseLevelId)
        {
            var railing = document.AddElement(new Railing { TypeId = railingTypeId, LevelId = baseLevelId });
            railing.AddParameter(new Parameter(new InternalDefinition("Comments", BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS), StorageType.String));
            railing.SetPath(curveLoop);
            return railing;
        }

        public void Flip() => Flipped = !Flipped;

        public bool Flipped { get; private set; }

        public IList<Curve> GetPath() => _path.ToList();

        public bool HasHost => HostId != null && HostId != ElementId.InvalidElementId;

        public ElementId HostId { get; set; } = ElementId.InvalidElementId;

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
    }
}
