// Stand-in for the host (Revit API): a conduit drawn between two points on a level, held as an element.
namespace Autodesk.Revit.DB.Electrical
{
    public class Conduit : MEPCurve
    {
        public static Conduit Create(Document document, ElementId conduitType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            return document.AddElement(new Conduit { TypeId = conduitType, LevelId = levelId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) });
        }
    }
}
