// Stand-in for the host (Revit API): a point element (an adaptive point of a family instance).
namespace Autodesk.Revit.DB
{
    public class ReferencePoint : Element
    {
        public XYZ Position { get; set; } = XYZ.Zero;
    }
}
