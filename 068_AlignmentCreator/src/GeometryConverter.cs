using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB;
using g3;
using System.Collections.Concurrent;
namespace AlignmentCreator; // the tool's own geometry conversions: other parts hold global names of the same name

/// <summary>
/// Static holder for geometry conversions.
/// </summary>
internal static class GeometryConverter
{
}
