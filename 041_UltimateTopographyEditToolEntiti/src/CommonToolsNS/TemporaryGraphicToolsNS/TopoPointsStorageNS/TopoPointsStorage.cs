/*
 * Stores a list of XYZ points in the document through Revit Extensible Storage. Save finds the
 * DataStorage element that carries this schema, or creates one, and writes a new entity with the
 * "Points" array field. Get reads that field back and returns an empty list when no storage
 * element or valid entity exists. The schema is looked up by GUID and built only when it is not
 * yet registered. Save creates elements and sets entities, so it needs an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TopoPointsStorageNS;

internal class TopoPointsStorage : ITopoPointsStorage
{
    /// <summary>
    /// This GUID identifies the schema, and the filter uses it to find the storage element, so
    /// changing it leaves earlier saved points unreachable.
    /// </summary>
    private readonly Guid _guid = new Guid("b29830f4-71a1-4074-bffb-ed5e98de12fb");

    public void Save(Document document, IList<XYZ> coordiantes)
    {
        var dataStorage = GetOrCreateDataStorage(document);
        var entity = new Entity(GetOrCreateSchema());
        entity.Set("Points", coordiantes, UnitTypeId.Feet);
        dataStorage.SetEntity(entity);
    }

    private Element GetOrCreateDataStorage(Document document)
    {
        var dataStorage = GetDataStorage(document);
        // A newly created DataStorage has no entity yet, so a later lookup finds it only after
        // SetEntity in Save has run.
        dataStorage ??= CreateDataStorage(document);
        return dataStorage;
    }
    
    private Element CreateDataStorage(Document document)
    {
        return DataStorage.Create(document);
    }

    private Element GetDataStorage(Document document)
    {
        // Matches elements holding an entity of this schema. Only the first match is used.
        var filter = new ExtensibleStorageFilter(_guid);
        return new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .WherePasses(filter)
            .FirstOrDefault();
    }

    public IList<XYZ> Get(Document document)
    {
        var dataStorage = GetDataStorage(document);
        if (dataStorage is null) return new List<XYZ>();
        
        var schema = GetOrCreateSchema();
        var entity = dataStorage.GetEntity(schema);
        
        if (!IsValid(entity)) return new List<XYZ>();
        
        var get = entity.Get<IList<XYZ>>("Points", UnitTypeId.Feet);
        // The result is a new List, so callers can change it without touching the entity's value.
        return get.ToList();
    }

    private bool IsValid(Entity entity)
    {
        if (entity != null && entity.IsValid()) return entity.IsValidObject;
        return false;
    }

    private Schema GetOrCreateSchema()
    {
        var schema = Schema.Lookup(_guid);
        if (schema is null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }
        
        return schema;
    }

    private enum Field
    {
        Points
    }

    private Schema CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("TopoPoints");
        // The Length spec makes the field carry units, so Set and Get must pass a length unit.
        // Feet are Revit's internal length unit.
        schemaBuilder.AddArrayField("Points", typeof(XYZ)).SetSpec(SpecTypeId.Length);
        return schemaBuilder.Finish();
    }
}
