// Stand-in for the host (Revit API): where an element stands.
namespace Autodesk.Revit.DB
{
    public class Location
    {
        public virtual bool Move(XYZ translation) => false;
    }
}
