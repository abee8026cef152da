// Stand-in for the host (Revit API): a placed instance of a family type, standing on its host if it has one.
namespace Autodesk.Revit.DB
{
    public class FamilyInstance : Instance
    {
        public Element Host { get; set; }
    }
}
