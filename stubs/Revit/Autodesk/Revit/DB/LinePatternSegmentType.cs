// Stand-in for the host (Revit API): the kinds of segments of a line pattern.
namespace Autodesk.Revit.DB
{
    public enum LinePatternSegmentType
    {
        Dash,
        Space,
        Dot
    }
}
