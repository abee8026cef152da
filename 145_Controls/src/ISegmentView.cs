using System.Collections.Concurrent;
using Autodesk.Revit.DB;

/// <summary>
/// Thin and restore form a pair of calls.
/// </summary>
internal interface ISegmentView
{
    void SetThin();
    void Restore();
}
