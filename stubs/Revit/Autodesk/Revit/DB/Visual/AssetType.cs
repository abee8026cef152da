// Stand-in for the host (Revit API): kinds of rendering assets.
namespace Autodesk.Revit.DB.Visual
{
    public enum AssetType
    {
        Appearance
    }
}
