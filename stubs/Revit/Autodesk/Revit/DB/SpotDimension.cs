// Stand-in for the host (Revit API): a spot dimension (elevation or coordinate).
namespace Autodesk.Revit.DB
{
    public class SpotDimension : Dimension
    {
    }
}
