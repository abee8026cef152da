using System;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// Сбор построек с данными расширенного хранилища
/// </summary>
internal sealed class ExtensibleStorageCollector : IToposolidDataStore
{
    /// <summary>
    /// Фильтр для выбора построек только со значением StorageGUID
    /// </summary>
    private readonly Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter storageFilter;
    /// <summary>
    /// SchemaGUID для построек
    /// </summary>
    private Guid storageGUID = new Guid("027ce1b7-a4ae-45ed-b704-d4bdde3c223f");
    /// <summary>
    /// Инициализирует фильтр хранилища
    /// </summary>
    public ExtensibleStorageCollector()
    {
        // The filter matches only elements that carry data for this schema GUID, so elements
        // without stored data are never collected.
        storageFilter = new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(storageGUID);
    }
}
