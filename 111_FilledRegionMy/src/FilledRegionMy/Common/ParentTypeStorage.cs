/*
 * Stores and reads a ParentType on a Revit element through an extensible-storage schema with one
 * Int32 field. Every get and set first looks the schema up by GUID and builds it only when it is
 * absent or invalid, so callers need no setup step. Setting replaces the element's whole entity of
 * this schema and, as a document change, needs an open transaction.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using FilledRegionMy.Common;

sealed class ParentTypeStorage
{
    private static Schema _schema;

    public static Schema GetSchema()
    {
        _schema = Schema.Lookup(new Guid(Data.ParentTypeStorageGuid));
        if (_schema == null || !_schema.IsValidObject)
            CreateSchema();

        return _schema;
    }

    private static void CreateSchema()
    {
        var builder = new SchemaBuilder(new Guid(Data.ParentTypeStorageGuid));
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetSchemaName("LANNORIO_ParentType");
        builder.AddSimpleField("ParentType", typeof(Int32));
        _schema = builder.Finish();
    }

    public static ParentType GetParentType(Element el)
    {
        _schema = GetSchema();
        var entity = el.GetEntity(_schema);
        // Elements that were never tagged yield Undefined instead of failing.
        if (!IsValidEntity(entity))
            return ParentType.Undefined;
        // The stored number maps straight back to the enum; for example, a stored 3 reads as Wall.
        return (ParentType)entity.Get<Int32>("ParentType");
    }

    public static void SetParentType(Element el, ParentType value)
    {
        _schema = GetSchema();

        var newEntity = new Entity(_schema);
        newEntity.Set<Int32>("ParentType", (Int32)value);
        el.SetEntity(newEntity);
    }

    private static bool IsValidEntity(Entity entity)
    {
        return (entity != null) && entity.IsValidObject && entity.IsValid() && entity.Schema != null;
    }
}

