using Autodesk.Revit.DB;
namespace ML.Entities.IsogypsumNotes;

/// <summary>
/// Returns the new type's ElementId, not the type element itself.
/// </summary>
public interface IIsogypsumElevationTextNoteGenerator
{
    /// <summary>
    ///     Создаёт тип текстовой ноты для отметок изогипс
    /// </summary>
    ElementId CreateTextNoteType(Document document);
}
