// Stand-in for the host (Revit API): a pipe drawn along a curve.
namespace Autodesk.Revit.DB.Plumbing
{
    public class Pipe : MEPCurve
    {
        public static Pipe Create(Document document, ElementId systemTypeId, ElementId pipeTypeId, ElementId levelId, XYZ startPoint, XYZ endPoint)
        {
            return document.AddElement(new Pipe { TypeId = pipeTypeId, LevelId = levelId, SystemTypeId = systemTypeId, Location = new LocationCurve(Line.CreateBound(startPoint, endPoint)) });
        }

        /// <summary>Stand-in only: the system type it was drawn with.</summary>
        public ElementId SystemTypeId { get; private set; }
    }
}
