/*
 * Stores a MixRecord as a JSON string in an extensible-storage entity on a Revit element and reads
 * it back. Save gets or creates the schema and overwrites the element's entity. Load, GetUid and
 * FindElements only look the schema up, so they return null or an empty list while the schema is
 * not registered. FindElements first narrows the document to elements carrying the schema through
 * an ExtensibleStorageFilter. It then deserializes each of those elements and keeps the ones whose
 * record's UniqueId matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

internal sealed class ElementUidStore : IElementFinder
{
    /// <summary>
    /// The schema is keyed by this GUID, so Save, Load, FindElements and GetFilter only see
    /// entities written under the same value.
    /// </summary>
    private Guid schemaGuid = new Guid(StringDecoder.Decode(-934433361));

    public void Save(Element element, MixRecord record)
    {
        Entity entity = new Entity(this.GetOrCreateSchema());
        string json = record.Serialize();
        // The same decoded field name is used when the schema is built in CreateSchema and when
        // Load reads the string back.
        entity.Set<string>(StringDecoder.Decode(-934435382), json);
        element.SetEntity(entity);
    }

    private Schema GetOrCreateSchema() => this.LookupSchema() ?? this.CreateSchema();

    private Schema CreateSchema()
    {
        SchemaBuilder schemaBuilder = new SchemaBuilder(this.schemaGuid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName(StringDecoder.Decode(-934433344));
        schemaBuilder.AddSimpleField(StringDecoder.Decode(-934435382), typeof (string));
        return schemaBuilder.Finish();
    }

    private Schema LookupSchema()
    {
        Schema schema = Schema.Lookup(this.schemaGuid);
        return !this.IsValid(schema) ? (Schema) null : schema;
    }

    /// <summary>
    /// A schema counts only when it is non-null, still a live API object and has a non-empty GUID;
    /// anything else is treated as absent.
    /// </summary>
    private bool IsValid(Schema schema)
    {
        if (schema != null && schema.IsValidObject)
            return !schema.GUID.Equals(Guid.Empty);
        return false;
    }

    public IList<Element> FindElements(Document document, string uniqueId)
    {
        Schema schema = this.LookupSchema();
        if (!this.IsValid(schema))
            return (IList<Element>) new List<Element>();
        ExtensibleStorageFilter filter = new ExtensibleStorageFilter(this.schemaGuid);
        return (IList<Element>) Enumerable.ToList<Element>(Enumerable.Where<Element>((IEnumerable<Element>) new FilteredElementCollector(document).WherePasses((ElementFilter) filter), (Func<Element, bool>) (element => this.HasUid(element, uniqueId))));
    }

    public ElementFilter GetFilter() => (ElementFilter) new ExtensibleStorageFilter(this.schemaGuid);

    public string GetUid(Element element)
    {
        MixRecord record = this.Load(element);
        return record == null ? null : record.UniqueId;
    }

    private bool HasUid(Element element, string uniqueId)
    {
        MixRecord record = this.Load(element);
        return record != null && record.UniqueId.Equals(uniqueId);
    }

    public MixRecord Load(Element element)
    {
        Schema schema = this.LookupSchema();
        if (!this.IsValid(schema))
            return null;
        Entity entity = element.GetEntity(schema);
        // An element without an entity of this schema yields an entity that fails IsValid rather
        // than null, and that becomes a null result here.
        return !this.IsValid(entity) ? null : MixRecord.Deserialize(entity.Get<string>(StringDecoder.Decode(-934435382)));
    }

    private bool IsValid(Entity entity)
    {
        return entity != null && entity.IsValidObject && entity.IsValid() && !entity.SchemaGUID.Equals(Guid.Empty);
    }
}
