using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;

/// <summary>
/// Keeps a single ElementId field on an element, read and written under a fixed schema GUID.
/// </summary>
internal sealed class ToposolidTypeIdSchema
{
    private static Schema _mySchemaFilledRegion;

    /// <summary>
    /// Создаем и регистрируем схему или возвращаем существующую
    /// </summary>
    /// <returns>Схема</returns>
    public static Schema GetSchema()
    {
        // The lookup runs on every call, so a schema left invalid is rebuilt instead of reusing a
        // stale cached object.
        _mySchemaFilledRegion = Schema.Lookup(new Guid(Data.ToposolidTypeIdStorageGuid));
        if(_mySchemaFilledRegion == null || !_mySchemaFilledRegion.IsValidObject) BuildFilledRegionSchema();
        return _mySchemaFilledRegion;
    }

    /// <summary>
    /// Сборка схемы
    /// </summary>
    private static void BuildFilledRegionSchema()
    {
        var schemaBuilder = new SchemaBuilder(new Guid(Data.ToposolidTypeIdStorageGuid));
        // Anyone may read it; write access stays at the builder's default.
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("SchemaToposolidTypeIdV1");
        // The field name is used as a key when reading and writing, so it must stay identical
        // across releases or stored data is lost.
        schemaBuilder.AddSimpleField("idForStorageWallTypeId", typeof(ElementId));
        _mySchemaFilledRegion = schemaBuilder.Finish();
    }
    
    /// <summary>
    /// Получение информации из Entity
    /// </summary>
    /// <param name="element"> Элемент данные у которого нужно получить </param>
    public static ElementId GetStoredTypeId(Element element)
    {
        _mySchemaFilledRegion = GetSchema();
        var dataStorage = element.GetEntity(_mySchemaFilledRegion);
        var entityExist = GetEntity(dataStorage);
        // An element without an entity yields InvalidElementId instead of throwing.
        var elementTypeId = !entityExist ? ElementId.InvalidElementId : dataStorage.Get<ElementId>("idForStorageWallTypeId");
        return elementTypeId;
    }

    /// <summary>
    /// Заполнение Entity
    /// </summary>
    /// <param name="element"> элемент данные в который нужно записать </param>
    /// <param name="elementTypeId"> ElementId типа элемента </param>
    public static void SetStoredTypeId(Element element, ElementId elementTypeId)
    {
        _mySchemaFilledRegion = GetSchema();
        // A new entity replaces any earlier one on the element, so only the last stored id
        // survives.
        var filledRegionTypeStorage = new Entity(_mySchemaFilledRegion);
        filledRegionTypeStorage.Set("idForStorageWallTypeId", elementTypeId);
        element.SetEntity(filledRegionTypeStorage);
    }

    /// <summary>
    /// Проверка на наличие Entity с такой Schema на Element
    /// </summary>
    /// <param name="filledRegionTypeStorage"> Entity </param>
    private static bool GetEntity(Entity filledRegionTypeStorage)
    {
        // An entity with no stored data is not valid, so this reports false for it as well.
        var exist = filledRegionTypeStorage != null && filledRegionTypeStorage.IsValidObject && filledRegionTypeStorage.IsValid() && filledRegionTypeStorage.Schema != null;
        return exist;
    }

    /// <summary>
    /// Очистка ExtensibleStorage на элементе
    /// </summary>
    /// <param name="floor">Элемент</param>
    public static void DeleteSchemaEntity(Element floor)
    {
        _mySchemaFilledRegion = GetSchema();
        floor.DeleteEntity(_mySchemaFilledRegion);
    }

    /// <summary>
    /// Очистка ExtensibleStorage на элементах
    /// </summary>
    /// <param name="wallTypes">Элементы</param>
    public static void DeleteSchemaEntities(List<Element> wallTypes)
    {
        wallTypes.ForEach(DeleteSchemaEntity);
    }

}
