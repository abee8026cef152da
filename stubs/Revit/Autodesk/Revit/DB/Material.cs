// Stand-in for the host (Revit API): a material.
namespace Autodesk.Revit.DB
{
    public class Material : Element
    {
    }
}
