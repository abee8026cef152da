/*
 * Converts CrossSectionElement values to and from extensible-storage entities under a schema whose
 * GUID and name depend on the host version. The link-file manager ensures this schema exists
 * before its own. CreateEntity writes name, material id, category id, the civil element type as an
 * int, and the nullable selection flag as two booleans. Get reverses this, and returns null for
 * entities that are invalid or belong to a different schema GUID.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.VersionCheckerNS;

namespace InsertCivilData.Entities.LinkFileManagerNS.Storages.CrossSectionWithMaterialStorageNS;

internal class CrossSectionStorage : ICrossSectionStorage
{
    private const string BaseName = "CrossSectionStorage";
    private readonly Guid _guid;
    private readonly Guid _guid2024 = new("b45cba1f-7426-467f-ad79-53f2b84d5806");
    private readonly Guid _guid2023 = new("b45cba1f-7426-467f-ad79-53f2b84d5795");
    private readonly string _schemaName;

    public CrossSectionStorage(IVersionChecker versionChecker)
    {
        var version = versionChecker.GetVersion();
        // Same version rule as the schema name: null is treated like 2023 and earlier.
        _guid = GetGuid(version);
        _schemaName = GetSchemaName(version);
    }
    
    public Guid Guid => _guid;

    private string GetSchemaName(int? version)
    {
        if (version == null)
            return "SmartPolylineCrossSectionStorage";
        // Hosts after 2023 use the "_V2" name; null or 2023 and earlier use the older one.
        return version > 2023 ?
            BaseName + "_V2" :
            "SmartPolylineCrossSectionStorage";
    }
    
    private Guid GetGuid(int? version)
    {
        if (version == null)
            return _guid2023;
        return version > 2023 ?
            _guid2024 :
            _guid2023;
    }
    
    public Schema GetOrCreateSchema()
    {
        // An existing schema with this GUID is reused as it is, so the field list in CreateSchema
        // applies only when the schema is first created.
        var schema = Schema.Lookup(_guid);
        if (schema == null || !schema.IsValidObject)
            schema = CreateSchema();

        return schema;
    }

    private Schema CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(_guid);

        schemaBuilder.SetReadAccessLevel(AccessLevel.Vendor);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
        schemaBuilder.SetSchemaName(_schemaName);
        schemaBuilder.AddSimpleField(nameof(Field.Name), typeof(string));
        schemaBuilder.AddSimpleField(nameof(Field.MaterialId), typeof(ElementId));
        schemaBuilder.AddSimpleField(nameof(Field.CategoryId), typeof(ElementId));
        schemaBuilder.AddSimpleField(nameof(Field.CivilElementType), typeof(int));
        schemaBuilder.AddSimpleField(nameof(Field.IsSelectedHasValue), typeof(bool));
        // Revit fields cannot hold a nullable bool, so IsSelected is split into a presence flag
        // and a value.
        schemaBuilder.AddSimpleField(nameof(Field.IsSelectedValue), typeof(bool));

        return schemaBuilder.Finish();
    }
    
    public CrossSectionElement Get(Entity entity)
    {
        // A null result covers a null entity, an invalid entity, and an entity from another
        // version's schema GUID.
        if (!IsValidEntity(entity)) return null!;
        var name = entity.Get<string>(nameof(Field.Name));
        var materialId = entity.Get<ElementId>(nameof(Field.MaterialId));
        var categoryId = entity.Get<ElementId>(nameof(Field.CategoryId));
        // The stored int is cast straight back, so the enum's numeric values must stay stable for
        // older data to read correctly.
        var civilElementType = (CivilElementType)entity.Get<int>(nameof(Field.CivilElementType));
        // When the presence flag is false, the value field is ignored and IsSelected becomes null.
        // For example, stored (true, false) reads as false, and (false, anything) reads as null.
        var isSelected = entity.Get<bool>(nameof(Field.IsSelectedHasValue)) 
            ? entity.Get<bool>(nameof(Field.IsSelectedValue))
            : (bool?)null;

        return new CrossSectionElement(name, civilElementType, materialId, categoryId, isSelected);
    }

    public Entity CreateEntity(CrossSectionElement crossSectionElement)
    {
        var schema = GetOrCreateSchema();
        var entity = new Entity(schema);
        entity.Set(nameof(Field.Name), crossSectionElement.Name);
        // Material and Category must be non-null here because their Ids are dereferenced.
        entity.Set(nameof(Field.MaterialId), crossSectionElement.Material.Id);
        entity.Set(nameof(Field.CategoryId), crossSectionElement.Category.Id);
        entity.Set(nameof(Field.CivilElementType), (int)crossSectionElement.CivilElementType);
        entity.Set(nameof(Field.IsSelectedHasValue), crossSectionElement.IsSelected.HasValue);
        // For a null IsSelected, the value field is left unset; Get never reads it because the
        // presence flag is false.
        if (crossSectionElement.IsSelected.HasValue)
            entity.Set(nameof(Field.IsSelectedValue), crossSectionElement.IsSelected.Value);

        return entity;
    }

    private bool IsValidEntity(Entity? entity)
    {
        return entity != null && entity.IsValid() && entity.IsValidObject &&
               entity.SchemaGUID.Equals(Guid);
    }

    /// <summary>
    /// Member names become the schema field names through nameof, so renaming or reordering them
    /// changes how Get and Set address stored fields.
    /// </summary>
    private enum Field
    {
        Name,
        MaterialId,
        CategoryId,
        CivilElementType,
        IsSelectedHasValue,
        IsSelectedValue,
    }
}
