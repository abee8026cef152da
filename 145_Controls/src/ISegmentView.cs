using System.Collections.Concurrent;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Thin and restore form a pair of calls.
/// </summary>
internal interface ISegmentView
{
    void SetThin();
    void Restore();
}
