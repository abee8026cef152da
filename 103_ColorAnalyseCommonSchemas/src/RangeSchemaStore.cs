/*
 * Keeps the document's list of ranges as one serialized string on a DataStorage element, using a
 * schema that is created on first use. Loading reads the first DataStorage that carries the schema
 * and returns an empty list when there is none. Saving reuses that element or creates a new one,
 * then writes the whole list.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed partial class RangeSchemaStore : IRangeStore
{
    private Guid schemaGUID = new Guid(TagSchema_GlobalRangesStorageGuid);

    public RangeSchemaStore()
    {

    }

    public IList<EnvRangeSchema> GetRangesInDocument(Document curDoc)
    {
        Schema schema = GetSchema();
        // When several DataStorage elements carry the schema, only the first one found is read.
        Element anyElementWithStorage = GetExistingElementWithStorage(curDoc, schema);

        if (anyElementWithStorage == null)
        {
            return new List<EnvRangeSchema>();
        }

        Entity ent = anyElementWithStorage.GetEntity(schema);
        if (!EntityIsValid(ent))
        {
            return new List<EnvRangeSchema>();
        }

        string ranges = ent.Get<string>(TagSchema_RangesTag);

        // The string is turned back into range objects against the current document.
        return RangeSchemaList.Deserialize(ranges).GetRangeSchemas(curDoc);
    }

    public void SaveRangesInDocument(Document curDoc, IList<EnvRangeSchema> ranges)
    {
        var schema = GetSchema();
        // Creating a DataStorage and setting an entity both change the document, so this needs an
        // open transaction.
        var storage = GetElementWithStorage(curDoc, schema);
        // A fresh entity replaces the stored one, so the saved string always holds the full list
        // and never appends to it.
        var entity = new Entity(schema);

        RangeSchemaList serRng = new RangeSchemaList(ranges.Select(x => new RangeSchemaModel(x)).ToList());
        string rng = serRng.Serialize();

        entity.Set(TagSchema_RangesTag, rng);
        storage.SetEntity(entity);
    }

    IList<EnvRangeSchema> IRangeStore.LoadRanges(Document document) => GetRangesInDocument(document);

    void IRangeStore.SaveRanges(Document document, IList<EnvRangeSchema> ranges) => SaveRangesInDocument(document, ranges);

    private Element GetElementWithStorage(Document curDoc, Schema schema)
    {
        // Reusing the existing element keeps a single storage element, instead of adding one on
        // every save.
        return GetExistingElementWithStorage(curDoc, schema) ?? GetNewElementWithStorage(curDoc);
    }

    private Element GetNewElementWithStorage(Document curDoc)
    {
        return DataStorage.Create(curDoc);
    }

    private bool EntityIsValid(Entity ent)
    {
        return ent != null && ent.IsValid() && ent.IsValidObject;
    }

    private Element GetExistingElementWithStorage(Document curDoc, Schema schema)
    {
        var filter = new ExtensibleStorageFilter(schema.GUID);
        // FirstElement returns null when no DataStorage passes the filter, and both callers test
        // for that null.
        return new FilteredElementCollector(curDoc)
            .OfClass(typeof(DataStorage))
            .WherePasses(filter)
            .FirstElement();
    }

    private Schema GetSchema()
    {
        Schema schema = Schema.Lookup(schemaGUID);

        if (schema == null || !schema.IsValidObject)
        {
            schema = CreateSchema();
        }
        return schema;
    }

    private Schema CreateSchema()
    {
        SchemaBuilder builder = new SchemaBuilder(schemaGUID);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName(TagSchema_GlobalRangesStorageName);

        // add elem of schema
        builder.AddSimpleField(TagSchema_RangesTag, typeof(string));

        return builder.Finish();
    }
}
