using Autodesk.Revit.DB;

using ML.Entities;
namespace ML.Services;

/// <summary>
/// Options are read per Document, so each open project may differ.
/// </summary>
public interface IIsogypsumToolsOptionsStorage
{
    /// <summary>
    ///     Загрузка состояния плагина
    /// </summary>
    /// <param name="document"></param>
    IsogypsumToolsOptions LoadOptions(Document document);
}
