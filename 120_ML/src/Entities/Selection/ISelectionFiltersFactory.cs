using Autodesk.Revit.UI.Selection;
namespace ML.Entities.Selection;

/// <summary>
/// Завод для производства <see cref="ISelectionFilter"/> фильтров
/// </summary>
public interface ISelectionFiltersFactory
{
    /// <summary>
    ///     Метод, создающий новый selection filter для выбора линий
    /// </summary>
    /// <returns><see cref="ISelectionFilter"/> для выбора линий</returns>
    ISelectionFilter CreateModelLinesSelectionFilter();

    /// <summary>
    ///     Метод, создающий новый selection filter для выбора изоотметок или текстов изоотметок
    /// </summary>
    /// <returns><see cref="ISelectionFilter"/> для выбора изоотметок или текстов изоотметок</returns>
    ISelectionFilter CreateIsogypsumOrIsogypsumTextSelectionFilter();
}
