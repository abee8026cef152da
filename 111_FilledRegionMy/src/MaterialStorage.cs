using System.Collections.Generic;

#region Usings

// ReSharper disable IdentifierTypo
// ReSharper disable RedundantUsingDirective
// ReSharper disable UseAccelerators
// ReSharper disable UseDeconstructionOnParameter
// ReSharper disable UseIndexFromEndExpression
// ReSharper disable UseNullPropagation
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable ReplaceWithSingleAssignment.True

using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Common = FilledRegionMy.Common;

#endregion

/// <summary>
/// Запись-Чтение основного material из схемы
/// хранение основного материала в схеме
/// </summary>
internal sealed class MaterialStorage
{
    /// <summary>
    /// Схема
    /// </summary>
    private static Schema _schema;

    /// <summary>
    /// Схема
    /// </summary>
    public static Schema GetMaterialSchema()
    {
        // The schema is looked up by GUID on every call, so a schema already registered in the
        // session (for example by another document) is reused instead of being rebuilt.
        _schema = Schema.Lookup(new Guid(Common.Data.MaterialStorageGuid));
        if (_schema is null || !_schema!.IsValidObject) CreateSchema();

        return _schema;
    }

    /// <summary>
    /// Создание схемы
    /// Схема для записи основного материала в штриховку
    /// </summary>
    private static void CreateSchema()
    {
        var schemaBuilder
            = new SchemaBuilder(new Guid(Common.Data.MaterialStorageGuid));

        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

        schemaBuilder.SetSchemaName("m_FilledRegionMaterialDataStorage");

        schemaBuilder.AddSimpleField("gm_FilledRegionMaterialDataStorage",
            typeof(ElementId));


        // Finish registers the schema for the whole session; a second builder with the same GUID
        // would not be needed once Lookup finds it.
        _schema = schemaBuilder.Finish();
    }

    /// <summary>
    /// Получить из схемы материал
    /// </summary>
    public static ElementId GetMaterialId(Element e)
    {
        // Null elements and elements without a stored entity both read as InvalidElementId, so
        // callers can compare ids without a null check.
        if (e is null) return ElementId.InvalidElementId;

        _schema = GetMaterialSchema();

        if (_schema is null)
            return ElementId.InvalidElementId;

        var entity
            = e.GetEntity(_schema);

        // GetEntity returns an invalid entity when nothing was stored; that case is treated as "no
        // material", not as an error.
        if (!IsValidForMaterial(entity)) return ElementId.InvalidElementId;

        var fixedProfile
            = entity
                .Get<ElementId>("gm_FilledRegionMaterialDataStorage");

        return fixedProfile;
    }

    /// <summary>
    /// Записать в схему
    /// </summary>
    public static void SetMaterialId(Element e,
        ElementId v)
    {
        // A new entity replaces any earlier one for this schema, so writing again overwrites the
        // stored material rather than adding a second value.
        _schema = GetMaterialSchema();

        var entity
            = new Entity(_schema);

        entity
            .Set("gm_FilledRegionMaterialDataStorage",
                v);

        e.SetEntity(entity);
    }

    /// <summary>
    /// Валидность entity
    /// </summary>
    private static bool IsValidForMaterial(Entity entity) => entity != null &&
                                          entity.IsValidObject &&
                                          entity.IsValid() &&
                                          entity.Schema != null;


    /// <summary>
    /// Удаление записи
    /// </summary>
    public static void ClearMaterialId(Element e)
    {
        _schema = GetMaterialSchema();
        e.DeleteEntity(_schema);
    }

    /// <summary>
    /// Удалить из элементов записи
    /// </summary>
    public static void ClearMaterialIds(List<Element> eList)
    {
        // Each element is cleared in turn; a null in the list reaches DeleteEntity unguarded.
        eList.ForEach(ClearMaterialId);
    }
}
