// Stand-in for the host (Revit API): the project base point or the survey point.
namespace Autodesk.Revit.DB
{
    public class BasePoint : Element
    {
        public bool Clipped { get; set; }
    }
}
