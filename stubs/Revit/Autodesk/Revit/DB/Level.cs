// Stand-in for the host (Revit API): a level of a document.
namespace Autodesk.Revit.DB
{
    public class Level : Element
    {
        public double Elevation { get; set; }
    }
}
