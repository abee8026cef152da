// Stand-in for the host (Revit API): an opening cut into a host element.
namespace Autodesk.Revit.DB
{
    public class Opening : Element
    {
        public Element Host { get; set; }
    }
}
