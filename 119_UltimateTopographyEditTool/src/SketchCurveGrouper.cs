#region

using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.SkecthStructureNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#endregion

/// <inheritdoc />
/// <summary>
///     Используется для группировки связанных между собой линий эскиза
/// </summary>
internal sealed class SketchCurveGrouper : ISketchConverter
{
    private Document document;

    /// <summary>
    ///     Собирает все линии, связанные с начальной линией через коннекции
    /// </summary>
    /// <param name="startCurve">Линия, с которой начинается обход</param>
    /// <param name="curves">Все линии эскиза</param>
    /// <returns>Возвращает список связанных линий</returns>
    private IList<SketchCurve> GetConnectedCurves(SketchCurve startCurve, List<SketchCurve> curves)
    {
        var curvesToVisit = new Stack<SketchCurve>();
        curvesToVisit.Push(startCurve);
        var visited = new HashSet<SketchCurve> { startCurve };
        var result = new List<SketchCurve>();
        while (curvesToVisit.Any())
        {
            SketchCurve currentCurve = curvesToVisit.Pop();
            result.Add(currentCurve);
            foreach (SketchCurve connectedCurve in currentCurve.GetConnectedIds()
                         .Select(id => curves.FirstOrDefault(curve => curve.Id == id))
                         .Where(curve => curve != null && !visited.Contains(curve))
                         .ToList())
            {
                curvesToVisit.Push(connectedCurve);
                // A curve is marked as visited when it is pushed rather than when it is popped, so
                // cycles never push the same curve twice.
                visited.Add(connectedCurve);
            }
        }

        return result;
    }

    private void SetDocument(Document doc)
    {
        document = doc;
    }
}
