// Stand-in for the host (Revit API): a type of toposolid.
namespace Autodesk.Revit.DB
{
    public class ToposolidType : ElementType
    {
    }
}
