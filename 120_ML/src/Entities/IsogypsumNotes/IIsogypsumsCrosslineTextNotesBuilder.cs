using System.Collections.Generic;

using Autodesk.Revit.DB;

using ML.Entities.CrossLine;
namespace ML.Entities.IsogypsumNotes;
    
/// <summary>
/// Three entry points: from a ReferencePlane, from a view and two points, or from intersections
/// already found. Only the last takes the view direction and the isNewDataStorageNeeded flag, so
/// callers with intersections in hand avoid a second search.
/// </summary>
public interface IIsogypsumsCrosslineTextNotesBuilder
{
    /// <summary>
    ///     Создание текстовых нот отметок изогипс под линией поперечника
    /// </summary>
    /// <param name="crossline">Поперечник</param>
    void CreateIsogypsumCrosslineTextNotes(ReferencePlane crossline);

    /// <summary>
    ///     Создание текстовых нот отметок изогипс под линией view
    /// </summary>
    void CreateIsogypsumCrosslineTextNotes(View view, XYZ startPoint, XYZ endPoint);

    /// <summary>
    ///     Создание текстовых нот отметок изогипс под линией поперечника
    /// </summary>
    /// <param name="view">Вид</param>
    /// <param name="crossLine">Линия поперечника</param>
    /// <param name="intersections">Пересечения</param>
    /// <param name="viewDirection">Направление вида</param>
    /// <param name="isNewDataStorageNeeded"></param>
    void CreateIsogypsumCrosslineTextNotes(View view, Line crossLine, 
        IReadOnlyCollection<CrossLineIntersection> intersections, XYZ viewDirection, 
        bool isNewDataStorageNeeded);
}
