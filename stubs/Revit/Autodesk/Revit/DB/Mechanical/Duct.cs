// Stand-in for the host (Revit API): a duct drawn between two points on a level, of a system type, held as an element.
namespace Autodesk.Revit.DB.Mechanical
{
    public class Duct : MEPCurve
    {
        public static Duct Create(Document document, ElementId systemTypeId, ElementId ductTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            return document.AddElement(new Duct { TypeId = ductTypeId, LevelId = levelId, SystemTypeId = systemTypeId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) });
        }

        /// <summary>Stand-in only: the system type it was drawn with.</summary>
        public ElementId SystemTypeId { get; private set; }
    }
}
