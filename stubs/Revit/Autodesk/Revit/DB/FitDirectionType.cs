// Stand-in for the host (Revit API): the side of an exported picture that its pixel size sets.
namespace Autodesk.Revit.DB
{
    public enum FitDirectionType
    {
        Horizontal,
        Vertical
    }
}
