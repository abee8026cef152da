// Stand-in for the host (Revit API): a reference plane drawn in a view from its bubble end to its free end.
namespace Autodesk.Revit.DB
{
    public class ReferencePlane : Element
    {
        public XYZ BubbleEnd { get; set; }

        public XYZ FreeEnd { get; set; }
    }
}
