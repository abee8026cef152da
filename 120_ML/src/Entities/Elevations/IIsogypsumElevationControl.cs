using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace ML.Entities.Elevations;

/// <summary>
///     Элементы, служащие для панели настройки высотных отметок
/// Закрепление элементов, находящихся над изогипсами: точек съёмки и точек растительности
/// </summary>
public interface IIsogypsumElevationControl
{
    /// <summary>
    ///     Устанавливает высотные значения точек в проекте:
    ///     - находит изогипсы,
    ///     - выставляет значения на элемент относительно изогипсы
    /// </summary>
    void SetElevations(View activeView, IEnumerable<ModelCurve> isogypsums);
}
