using System;
using Autodesk.Revit.DB.ExtensibleStorage;

/// <summary>
/// Класс с данными для Extensible Storage (далее "ES").
/// </summary>
/// <remarks>
/// Extensible Storage - /extensibleStorageSchema/ - технология, позволяющая расширить существующие элементы
/// кастомными полями для хранения данных, продумывая их формат, типы данных и возможности доступа.
/// https://help.autodesk.com/view/RVT/2024/ENU/?guid=GUID-BC1B0E87-6C92-4FAB-8C52-0F1FE30210A0
/// </remarks>
internal static class StorageKeys
{
    /// <summary>
    /// Схема ES.
    /// </summary>
    private static Schema? _storableElementSchema;

    /// <summary>
    /// Глобально-уникальный идентификатор (GUID) для схемы.
    /// </summary>
    private static Guid _schemaGuid = new Guid("9384b5ae-1880-45d5-944c-5171c0d9cd15");

    /// <summary>
    /// GUID для Entity.
    /// </summary>
    private static Guid _entityGuid = new Guid("5b6f4ea1-ac7a-414d-a554-1c758d057ac1");
}
