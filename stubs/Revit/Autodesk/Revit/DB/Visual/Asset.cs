// Stand-in for the host (Revit API): a rendering asset of a material (the namespace that the callers open).
namespace Autodesk.Revit.DB.Visual
{
    public class Asset
    {
    }
}
