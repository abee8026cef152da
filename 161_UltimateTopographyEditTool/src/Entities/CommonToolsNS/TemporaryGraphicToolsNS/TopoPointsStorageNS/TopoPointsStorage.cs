/*
 * Keeps a list of XYZ coordinates in a Revit document through extensible storage, under one fixed
 * schema GUID. Save finds the DataStorage element that already carries an entity of that schema,
 * or creates a new one, and overwrites the whole list as a single array field. Get reads the list
 * back and returns an empty list when there is no such element or no valid entity. The schema is
 * looked up on each call and built only when Revit does not know it yet. Save changes the
 * document, so Revit requires it to run inside an open transaction.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TemporaryGraphicToolsNS.TopoPointsStorageNS
{
    class TopoPointsStorage : ITopoPointsStorage
    {
        readonly Guid _guid = new ("635AD608-D2CC-42C7-BEB3-85D2666A2F8C");
        
        public void Save(Document document, IList<XYZ> coordiantes)
        {
            var element = this.GetOrCreateDataStorage(document);
            var entity = new Entity(this.GetOrCreateSchema());
            // The field is declared with the Length spec, so a unit must be passed. Values are
            // written in feet, the same unit Get reads them in.
            entity.Set(nameof(Field.Points), coordiantes, UnitTypeId.Feet);
            element.SetEntity(entity);
        }

        Element GetOrCreateDataStorage(Document document)
        {
            var storage = this.GetDataStorage(document);
            if (storage is null)
                storage = this.CreateDataStorage(document);
            return storage;
        }

        Element CreateDataStorage(Document document)
        {
            return DataStorage.Create(document);
        }

        Element GetDataStorage(Document document)
        {
            // The filter matches only elements holding an entity of this schema. If several match,
            // the first one is taken.
            var extensibleStorageFilter = new ExtensibleStorageFilter(_guid);
            return new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .WherePasses(extensibleStorageFilter)
                .FirstOrDefault();
        }

        public IList<XYZ> Get(Document document)
        {
            var element = GetDataStorage(document);
            if (element is null)
                return new List<XYZ>();
            
            var schema = GetOrCreateSchema();
            var entity = element.GetEntity(schema);

            if (!IsValid(entity))
                return new List<XYZ>();

            // ToList hands the caller its own List instead of the list returned by the entity.
            return entity
                .Get<IList<XYZ>>(nameof(Field.Points), UnitTypeId.Feet)
                .ToList();
        }

        bool IsValid(Entity entity)
        {
            if (entity is not null)
                if (entity.IsValid())
                    return entity.IsValidObject;
            return false;
        }

        Schema GetOrCreateSchema()
        {
            var schema = Schema.Lookup(_guid);
            // A schema that is missing or no longer valid is rebuilt under the same GUID.
            if (schema is null || !schema.IsValidObject)
                schema = CreateSchema();
            return schema;
        }

        Schema CreateSchema()
        {
            var builder = new SchemaBuilder(_guid);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.SetSchemaName("TEST");
            builder
                .AddArrayField(nameof(Field.Points), typeof(XYZ))
                .SetSpec(SpecTypeId.Length);
            return builder.Finish();
        }

        enum Field { Points }
    }
}
