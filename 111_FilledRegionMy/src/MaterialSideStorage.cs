using System;
using System.Linq;

#region Usings

// ReSharper disable IdentifierTypo
// ReSharper disable RedundantUsingDirective
// ReSharper disable UseAccelerators
// ReSharper disable UseDeconstructionOnParameter
// ReSharper disable UseIndexFromEndExpression
// ReSharper disable UseNullPropagation
// ReSharper disable UseObjectOrCollectionInitializer
// ReSharper disable ReplaceWithSingleAssignment.True

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Common = FilledRegionMy.Common;

#endregion

/// <summary>
/// Записи-Чтение Side из схемы
/// </summary>
internal sealed class MaterialSideStorage
{
    /// <summary>
    /// Схема
    /// </summary>
    private static Schema _schema;

    /// <summary>
    /// Схема
    /// </summary>
    public static Schema GetSideSchema()
    {
        // This works the same way as the material schema but uses its own GUID, so side and
        // material records are independent entities on the same element.
        _schema = Schema.Lookup(new Guid(Common.Data.MaterialSideStorageGuid));
        if (_schema is null || !_schema!.IsValidObject) CreateSchema();

        return _schema;
    }

    /// <summary>
    /// Создание схемы
    /// Схема для записи стороны материала в штриховку
    /// </summary>
    private static void CreateSchema()
    {
        var schemaBuilder
            = new SchemaBuilder(new Guid(Common.Data.MaterialSideStorageGuid));

        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

        schemaBuilder.SetSchemaName("m_MaterialSideDataStorage");

        schemaBuilder.AddSimpleField("gm_MaterialSideDataStorage",
            typeof(int));


        _schema = schemaBuilder.Finish();
    }

    /// <summary>
    /// Получить из схемы параметры, если нет — значения по умолчанию
    /// </summary>
    public static Common.Side GetSide(Element e)
    {
        _schema = GetSideSchema();

        var entity
            = e.GetEntity(_schema);

        // A missing or invalid entity yields Side.Undefined, which callers treat as "no side
        // stored".
        if (!IsValidForMaterialSide(entity))
            return Common.Side.Undefined;

        // The side is stored as an int; any stored value is cast without range checks, so values
        // outside the enum come back unchanged.
        var fixedProfile
            = (Common.Side) entity
                .Get<int>("gm_MaterialSideDataStorage");

        return fixedProfile;
    }

    /// <summary>
    /// Записать в схему параметры
    /// </summary>
    public static void SetSide(Element e, Common.Side v)
    {
        _schema = GetSideSchema();

        var entity
            = new Entity(_schema);

        entity
            .Set("gm_MaterialSideDataStorage",
                (int) v);

        // This overwrites any side previously stored on the element.
        e.SetEntity(entity);
    }

    /// <summary>
    /// Валидность entity
    /// </summary>
    private static bool IsValidForMaterialSide(Entity entity) => entity != null &&
                                                          entity.IsValidObject &&
                                                          entity.IsValid() &&
                                                          entity.Schema != null;

    /// <summary>
    /// Удаление записи
    /// </summary>
    public static void ClearSide(Element e)
    {
        _schema = GetSideSchema();

        e.DeleteEntity(_schema);
    }
}
