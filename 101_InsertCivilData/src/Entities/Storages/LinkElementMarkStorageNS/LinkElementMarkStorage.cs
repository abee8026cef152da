/*
 * Writes an extensible-storage entity that holds an element's own id onto that element. The
 * schema's GUID and name depend on the version reported by the version checker. Each Mark call
 * looks the schema up and builds it only when it is missing or invalid.
 */
using Autodesk.Revit.DB.ExtensibleStorage;

using Autodesk.Revit.DB;
using System;
using InsertCivilData.Entities.VersionCheckerNS;

namespace InsertCivilData.Entities.Storages.LinkElementMarkStorageNS;

internal class LinkElementMarkStorage : ILinkElementMarkStorage
{
    private readonly Guid _guid2024 = new Guid("587DC280-7F93-4C81-8422-6998A62A86EB");
    private readonly Guid _guid2023 = new Guid("8EA39952-4E36-4581-82DF-738AC9748ABA");
    private readonly Guid _guid;
    private readonly string _schemaName;

    private const string BaseName = "LinkElementMarkStorage";

    public LinkElementMarkStorage(IVersionChecker versionChecker)
    {
        int? version = versionChecker.GetVersion();
        _guid = GetGuid(version);
        _schemaName = GetSchemaName(version);
    }

    public Guid Guid => _guid;


    /// <summary>
    /// Null, or 2023 and earlier, give the plain base name; later versions append the number, e.g.
    /// 2025 gives LinkElementMarkStorage2025.
    /// </summary>
    private string GetSchemaName(int? version)
    {
        if (version is null)
        {
            return BaseName;
        }

        if (version <= 2023)
        {
            return BaseName;
        }

        return BaseName + version;
    }

    /// <summary>
    /// Null, or any version up to 2023, maps to _guid2023; every later version shares _guid2024.
    /// </summary>
    private Guid GetGuid(int? version)
    {
        if (version is null)
        {
            return _guid2023;
        }

        if (version <= 2023)
        {
            return _guid2023;
        }

        return _guid2024;
    }

    private Schema GetOrCreateSchema()
    {
        var schema = Schema.Lookup(_guid);
        if (schema is null || !schema.IsValidObject)
            schema = CreateSchema();
        return schema;
    }

    private Schema CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(_guid);

        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName(_schemaName);

        // The field name comes from the enum, so Mark writes the same key the schema defines.
        schemaBuilder.AddSimpleField(Field.ElemId.ToString(), typeof(ElementId));

        return schemaBuilder.Finish();
    }

    public void Mark(Element elem)
    {

        // Setting the entity modifies the element, so the caller must have a transaction open.
        var entity = new Entity(GetOrCreateSchema());
        entity.Set(Field.ElemId.ToString(), elem.Id);
        elem.SetEntity(entity);
    }


    private enum Field
    {
        ElemId
    }
}
