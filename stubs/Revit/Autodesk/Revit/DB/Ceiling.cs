// Stand-in for the host (Revit API): a ceiling drawn from boundary loops, held as an element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Ceiling : CeilingAndFloor
    {
        public static Ceiling Create(Document document, IList<CurveLoop> profile, ElementId typeId, ElementId levelId)
        {
            return document.AddElement(new Ceiling { Profile = profile.ToList(), TypeId = typeId, LevelId = levelId });
        }


        /// <summary>Stand-in only: the boundary loops the element was drawn from.</summary>
        public IList<CurveLoop> Profile { get; private set; }
    }
}
