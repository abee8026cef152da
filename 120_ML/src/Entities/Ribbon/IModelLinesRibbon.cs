using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
namespace ML.Entities.Ribbon;

/// <summary>
///     Интерфейс с описанием вкладки ModelLines
/// </summary>
public interface IModelLinesRibbon
{
    ///<summary>
    ///    Метод, скрывающий панель, если он может быть развёрнут,
    ///    и делает её невидимой, если нет
    ///</summary>
    /// <param name="application">Экземпляр UIControlledApplication</param>
    void Initialize(UIControlledApplication application);

    ///<summary>
    ///    Метод, возвращающий искомую отметку
    ///</summary>
    /// <param name="units">Экземпляр Units</param>
    double GetDesiredElevation(Units units);
    /// <summary>
    /// Variant of GetDesiredElevation taking a Document instead of Units, for callers that hold
    /// only the document.
    /// </summary>
    double GetDesiredElevationNew(Document doc);

    ///<summary>
    ///    Метод, увеличивающий выбранную отметку
    ///</summary>
    void IncrementElevation(Document doc);
}
