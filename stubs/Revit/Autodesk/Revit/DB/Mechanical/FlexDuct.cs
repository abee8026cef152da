// Stand-in for the host (Revit API): a flexible duct drawn through points on a level, held as an element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Mechanical
{
    public class FlexDuct : MEPCurve
    {
        public static FlexDuct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, IList<XYZ> points)
        {
            return document.AddElement(new FlexDuct { TypeId = ductTypeId, LevelId = levelId, SystemTypeId = systemTypeId, Points = points.ToList() });
        }

        public IList<XYZ> Points { get; set; }

        /// <summary>Stand-in only: the system type it was drawn with.</summary>
        public ElementId SystemTypeId { get; private set; }
    }
}
