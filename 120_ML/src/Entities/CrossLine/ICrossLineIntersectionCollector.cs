using System.Collections.Generic;

using Autodesk.Revit.DB;
namespace ML.Entities.CrossLine;

public interface ICrossLineIntersectionCollector
{
    /// <summary>
    ///     Поиск пересечений текущего вида с поперечником
    /// </summary>
    /// <param name="crossline">Поперечник</param>
    /// <returns></returns>
    IReadOnlyCollection<CrossLineIntersection> FindIsogypsums(ReferencePlane crossline);
    /// <summary>
    /// Overload for a segment given by two points on a view, instead of a ReferencePlane.
    /// </summary>
    IReadOnlyCollection<CrossLineIntersection> FindIsogypsums(View view, XYZ startPoint, XYZ endPoint);
}
