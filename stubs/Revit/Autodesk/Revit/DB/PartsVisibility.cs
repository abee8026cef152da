// Stand-in for the host (Revit API): what a view shows of elements divided into parts.
namespace Autodesk.Revit.DB
{
    public enum PartsVisibility
    {
        ShowPartsOnly,
        ShowOriginalOnly,
        ShowPartsAndOriginal
    }
}
