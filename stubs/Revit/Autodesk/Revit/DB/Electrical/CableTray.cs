// Stand-in for the host (Revit API): a cable tray drawn between two points on a level, held as an element.
namespace Autodesk.Revit.DB.Electrical
{
    public class CableTray : MEPCurve
    {
        public static CableTray Create(Document document, ElementId cableTrayType, XYZ startPoint, XYZ endPoint, ElementId levelId)
        {
            return document.AddElement(new CableTray { TypeId = cableTrayType, LevelId = levelId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) });
        }
    }
}
