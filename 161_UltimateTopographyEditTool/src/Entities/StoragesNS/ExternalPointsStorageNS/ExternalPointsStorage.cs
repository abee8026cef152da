/*
 * Stores three point lists on a Revit element through extensible storage and reads each back. Set
 * writes all three lists in one entity, while each getter looks up the schema, fetches the
 * element's entity and returns an empty list when there is none. The schema and the filter share
 * one GUID, so IsMarked reports whether an element carries such an entity.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.StoragesNS.ExternalPointsStorageNS;

internal class ExternalPointsStorage : IExternalPointsStorage
{
    /// <summary>
    /// Passes elements that hold an entity of the _guid schema; it is built once, in the
    /// constructor.
    /// </summary>
    private readonly ExtensibleStorageFilter _filter;

    private readonly Guid _guid = new("8BC34F72-5163-4C07-844E-6199DD522D1C");

    public ExternalPointsStorage()
    {
        _filter = new ExtensibleStorageFilter(_guid);
    }

    /// <summary>
    /// Schema.Lookup finds a schema already registered in the session, so CreateSchema runs only
    /// when none is found or the found one is no longer a valid object.
    /// </summary>
    private Schema GetOrCreateSchema()
    {
        var schema = Schema.Lookup(_guid);
        if (schema == null || !schema.IsValidObject) schema = CreateSchema();
        return schema;
    }

    private Schema CreateSchema()
    {
        var sb = new SchemaBuilder(_guid);
        sb.SetReadAccessLevel(AccessLevel.Public);
        sb.SetWriteAccessLevel(AccessLevel.Public);
        sb.SetSchemaName("ExternalPoints");
        // These field names must equal the Field enum member names, because reads and writes look
        // them up through nameof(Field...).
        sb.AddArrayField("GlobalPoints", typeof(XYZ)).SetSpec(SpecTypeId.Length);
        sb.AddArrayField("LocalPoints", typeof(XYZ)).SetSpec(SpecTypeId.Length);
        sb.AddArrayField("FormPoints", typeof(XYZ)).SetSpec(SpecTypeId.Length);

        return sb.Finish();
    }

    public void Set(Element elem, IList<XYZ> globalPoints, IList<XYZ> localPoints,
        IList<XYZ> formPoints)
    {
        // A new entity replaces any entity of this schema already on the element, so all three
        // lists are rewritten together; this needs an open transaction.
        var entity = new Entity(GetOrCreateSchema());
        entity.Set(nameof(Field.GlobalPoints), globalPoints, UnitTypeId.Feet);
        entity.Set(nameof(Field.LocalPoints), localPoints, UnitTypeId.Feet);
        entity.Set(nameof(Field.FormPoints), formPoints, UnitTypeId.Feet);
        elem.SetEntity(entity);
    }

    public IList<XYZ> GetGlobalPoints(Element element)
    {
        var schema = GetOrCreateSchema();
        var entity = element.GetEntity(schema);
        // An element without this entity yields a fresh empty list, not null.
        if (!IsValid(entity)) return new List<XYZ>();

        return entity.Get<IList<XYZ>>(nameof(Field.GlobalPoints), UnitTypeId.Feet);
    }

    public IList<XYZ> GetLocalPoints(Element element)
    {
        var schema = GetOrCreateSchema();
        var entity = element.GetEntity(schema);
        if (!IsValid(entity)) return new List<XYZ>();

        return entity.Get<IList<XYZ>>(nameof(Field.LocalPoints), UnitTypeId.Feet);
    }

    public IList<XYZ> GetLocalFormPoints(Element element)
    {
        var schema = GetOrCreateSchema();
        var entity = element.GetEntity(schema);
        if (!IsValid(entity)) return new List<XYZ>();

        return entity.Get<IList<XYZ>>(nameof(Field.FormPoints), UnitTypeId.Feet);
    }

    public Guid Guid => _guid;

    public bool IsMarked(Element element)
    {
        return _filter.PassesFilter(element);
    }

    private bool IsValid(Entity entity)
    {
        if (entity is not null) return entity.IsValid() && entity.IsValidObject;

        return false;
    }

    private enum Field
    {
        GlobalPoints,
        LocalPoints,
        FormPoints
    }
}
