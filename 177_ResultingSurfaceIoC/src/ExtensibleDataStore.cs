/*
 * Persists one value of type T in a Revit document as JSON in the single string field of an
 * extensible-storage schema attached to a DataStorage element. SaveProvider finds the first
 * DataStorage carrying that schema, or creates one, and writes a new entity to it. Load reads the
 * same element back and deserializes the field. Both resolve the schema through _SchemaReceipt,
 * which reuses a registered, still-valid schema with the GUID or builds a new one.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Newtonsoft.Json;
using System;
using System.Linq;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal class ExtensibleDataStore<T>
{
    private readonly Guid _schemaGuid;
    private readonly string _name;

    protected virtual Guid GetSchemaGuid() => _schemaGuid;

    protected virtual string GetSchemaNameSuffix() => _name;

    private Schema _SchemaReceipt()
    {
        Schema schema = Schema.Lookup(GetSchemaGuid());
        // A looked-up schema that is no longer valid is treated like a missing one and rebuilt
        // under the same GUID.
        schema = schema != null && schema.IsValidObject ? schema : _CreateSchema();
        return schema;
    }

    private Schema _CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(GetSchemaGuid());
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("SchemaReceipt" + GetSchemaNameSuffix());
        schemaBuilder.AddSimpleField("SchemaReceipt", typeof(string));
        var schema = schemaBuilder.Finish();
        return schema;
    }

    /// <summary>
    /// Creating the element and setting the entity modify the document, so Revit requires an open
    /// transaction; SetEntity replaces any existing entity of this schema.
    /// </summary>
    public void SaveProvider(Document doc, T workingConfiguration)
    {
        DataStorage dataStorage = FindOrCreateDataStorage(doc);
        Entity entity = new Entity(_SchemaReceipt());
        string objectString = JsonConvert.SerializeObject(workingConfiguration);
        entity.Set("SchemaReceipt", objectString);
        dataStorage.SetEntity(entity);
    }
    
    private DataStorage FindOrCreateDataStorage(Document doc)
    {
        return FindDataStorage(doc) ?? CreateDataStorage(doc);
    }

    private DataStorage CreateDataStorage(Document doc)
    {
        return DataStorage.Create(doc);
    }

    private DataStorage FindDataStorage(Document doc)
    {
        var ESFilter = new ExtensibleStorageFilter(GetSchemaGuid());
        var dataStorages = new FilteredElementCollector(doc).OfClass(typeof(DataStorage))
                       .Cast<DataStorage>();
        return dataStorages.FirstOrDefault(x => ESFilter.PassesFilter(x));
    }

    public virtual T Load(Document doc)
    {
        DataStorage dataStorage = FindDataStorage(doc);
        if (dataStorage == null)
        {
            return default;
        }
        var schema = _SchemaReceipt();
        Entity entity = dataStorage.GetEntity(schema);
        // A null, empty or invalid entity yields default instead of a read of the field.
        if (!IsCorrectEntity(entity))
        { 
            return default;
        }
        return JsonConvert.DeserializeObject<T>(entity.Get<string>("SchemaReceipt"));
    }

    private bool IsCorrectEntity(Entity entity)
    {
        return entity != null && entity.IsValid() && entity.IsValidObject;
    }
}
