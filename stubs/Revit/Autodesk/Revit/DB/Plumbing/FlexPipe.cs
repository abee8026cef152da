// Stand-in for the host (Revit API): a flexible pipe drawn through points on a level, held as an element.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Plumbing
{
    public class FlexPipe : MEPCurve
    {
        public static FlexPipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, IList<XYZ> points)
        {
            return document.AddElement(new FlexPipe { TypeId = pipeTypeId, LevelId = levelId, SystemTypeId = systemTypeId, Points = points.ToList() });
        }

        public IList<XYZ> Points { get; set; }

        /// <summary>Stand-in only: the system type it was drawn with.</summary>
        public ElementId SystemTypeId { get; private set; }
    }
}
