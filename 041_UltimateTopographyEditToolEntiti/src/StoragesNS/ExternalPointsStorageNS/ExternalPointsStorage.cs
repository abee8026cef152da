/*
 * Stores three lists of XYZ points (global, local and form points) on a Revit element through
 * extensible storage under one fixed schema GUID, and reads each list back. Set writes all three
 * arrays in a single entity on the element. Each getter looks up the schema, creating it if
 * absent, and returns an empty list when the element has no usable entity; otherwise it reads the
 * matching field in feet. IsMarked answers through a filter on the same GUID without reading any
 * field.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;

internal class ExternalPointsStorage : IExternalPointsStorage {
    /// <summary>
    /// Built once from _guid in the constructor, so it matches elements that carry any entity of
    /// this schema, whatever its field values.
    /// </summary>
    private readonly ExtensibleStorageFilter _filter;
    private readonly Guid _guid = new Guid("49E1E01C-45BD-43F2-A3E0-115E5E1B07E2");

    public ExternalPointsStorage() {
        _filter = new ExtensibleStorageFilter(_guid);
    }

    /// <summary>
    /// A schema that Lookup finds but that is no longer a valid object is built again, so every
    /// caller gets a usable schema for the same GUID.
    /// </summary>
    private Schema GetOrCreateSchema() {
        var schema = Schema.Lookup(_guid);
        if (schema == null || !schema.IsValidObject) {
            schema = CreateSchema();
        }
        return schema;
    }
    
    private Schema CreateSchema() {
        var schemaBuilder = new SchemaBuilder(_guid);
        // allow anyone to read the object
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("ExternalPointsStorage");
        // Field names come from the Field enum through nameof, so the strings written here match
        // those used in Set and the getters. The Length spec is why Set and Get pass a unit.
        schemaBuilder.AddArrayField(nameof(Field.GlobalPoints), typeof(XYZ))
            .SetSpec(SpecTypeId.Length);
        schemaBuilder.AddArrayField(nameof(Field.LocalPoints), typeof(XYZ))
            .SetSpec(SpecTypeId.Length);
        schemaBuilder.AddArrayField(nameof(Field.FormPoints), typeof(XYZ))
            .SetSpec(SpecTypeId.Length);

        var schema = schemaBuilder.Finish();
        return schema;
    }

    public void Set(
        Element elem,
        IList<XYZ> globalPoints, 
        IList<XYZ> localPoints,
        IList<XYZ> formPoints
    ) {
        // A fresh entity is built on each call, and SetEntity replaces the element's earlier
        // entity of this schema, so the three lists are always written together.
        var entity = new Entity(GetOrCreateSchema());
        entity.Set(nameof(Field.GlobalPoints), globalPoints, UnitTypeId.Feet);
        entity.Set(nameof(Field.LocalPoints), localPoints, UnitTypeId.Feet);
        entity.Set(nameof(Field.FormPoints), formPoints, UnitTypeId.Feet);
        elem.SetEntity(entity);
    }

    public IList<XYZ> GetGlobalPoints(Element element) {
        var schema = GetOrCreateSchema();
        var entity = element.GetEntity(schema);
        // An element that was never passed to Set yields an empty list rather than null.
        if (!IsValid(entity))
        {
            return new List<XYZ>();
        }
        return entity.Get<IList<XYZ>>(nameof(Field.GlobalPoints), UnitTypeId.Feet);
    }

    public IList<XYZ> GetLocalPoints(Element element) {
        var schema = GetOrCreateSchema();
        var entity = element.GetEntity(schema);
        if (!IsValid(entity))
        {
            return new List<XYZ>();
        }
        return entity.Get<IList<XYZ>>(nameof(Field.LocalPoints), UnitTypeId.Feet);
    }

    public IList<XYZ> GetLocalFormPoints(Element element) {
        var schema = GetOrCreateSchema();
        var entity = element.GetEntity(schema);
        if (!IsValid(entity))
        {
            return new List<XYZ>();
        }
        return entity.Get<IList<XYZ>>(nameof(Field.FormPoints), UnitTypeId.Feet);
    }

    public Guid Guid => _guid;

    /// <summary>
    /// Проверяет, является ли элемент размеченным на поверхность (содержит соотв. сохранения)
    /// </summary>
    public bool IsMarked(Element element) {
        return _filter.PassesFilter(element);
    }

    /// <summary>
    /// Проверяет, является ли сущность валидной
    /// </summary>
    private bool IsValid(Entity entity) =>
        entity != null && entity.IsValid() && entity.IsValidObject;

    private enum Field {
        GlobalPoints = 0,
        LocalPoints = 1,
        FormPoints = 2,
    }
}
