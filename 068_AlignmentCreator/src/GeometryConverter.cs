using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using g3;
using System.Collections.Concurrent;

/// <summary>
/// Static holder for geometry conversions.
/// </summary>
internal static class GeometryConverter
{
}
