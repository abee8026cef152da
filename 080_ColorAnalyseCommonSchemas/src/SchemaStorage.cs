/*
 * Reads analysis data that extensible storage keeps on elements, and removes it. GetRange,
 * GetConnectedElementId and GetSavedArea share one path: resolve the schema, read the element's
 * entity, then pick the first nested entity in the multilayer list that matches the analysis type.
 * When the entity or the match is missing they return a neutral value: an empty list,
 * InvalidElementId or 0. EraseOldStorages and CollectAllColorAnalysElements find elements through
 * an extensible storage filter built on the multilayer storage GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Misc;
using ColorAnalyseCommonSchemas.Misc.ExstensionsNS;

internal sealed partial class SchemaStorage : IInitialSchemaStorage
{

    /// <summary>
    /// Each reading method overwrites this with DefineSchema, so it always holds the schema from
    /// the most recent call.
    /// </summary>
    private Schema _schema;
    /// <summary>
    /// Parsed once per instance from the ProjectGuid constant; used both for schema lookup and for
    /// element filtering.
    /// </summary>
    private Guid _multiLayerStorageGuid = new Guid(ProjectGuid.MultiTypesRangeStorage_2024);

    public SchemaStorage()
    {
    }


    public IList<RangeElement> GetRange(Element elem, AnalysType analysType)
    {
        _schema = DefineSchema();

        var ent = elem.GetEntity(_schema);


        if (!IsValidEntity(ent))
        {
            return new List<RangeElement>();
        }

        var schemaHolder = new SlopeRangeSchemaHolder();


        // FirstOrDefault means that when several nested entities match the same analysis type,
        // only the first is used; when none match, the result is null.
        var multilayerEntity = ent.Get<IList<Entity>>(EntityFieldNames.multilayerStorage)
            .FirstOrDefault(x => schemaHolder.Find(x, analysType));



        if (multilayerEntity == null)
        {
            return new List<RangeElement>();
        }

        return schemaHolder.RetrieveRanges(multilayerEntity);
    }

    public ElementId GetConnectedElementId(Element elem, AnalysType analysType)
    {
        _schema = DefineSchema();

        var ent = elem.GetEntity(_schema);

        if (!IsValidEntity(ent))
        {
            return ElementId.InvalidElementId;
        }

        var schemaHolder = new SlopeRangeSchemaHolder();


        // Same lookup as in GetRange: the first nested entity whose holder matches the analysis
        // type.
        var multilayerEntity = ent.Get<IList<Entity>>(EntityFieldNames.multilayerStorage)
            .FirstOrDefault(x => schemaHolder.Find(x, analysType));



        if (!IsValidEntity(multilayerEntity))
        {
            return ElementId.InvalidElementId;
        }

        return schemaHolder.RetrieveConnectedElementId(multilayerEntity);
    }
    /// <summary>
    /// A missing entity or match also yields 0, so a stored area of 0 and absent data look the same
    /// to the caller.
    /// </summary>
    public double GetSavedArea(Element elem, AnalysType analysType)
    {
        _schema = DefineSchema();

        var ent = elem.GetEntity(_schema);

        if (!IsValidEntity(ent))
        {
            return 0;
        }

        var schemaHolder = new SlopeRangeSchemaHolder();

        var multilayerEntity = ent.Get<IList<Entity>>(EntityFieldNames.multilayerStorage)
           .FirstOrDefault(x => schemaHolder.Find(x, analysType));

        if (multilayerEntity == null)
        {
            return 0;
        }

        return schemaHolder.RetrieveSavedArea(multilayerEntity);
    }

    public void EraseOldStorages(Document doc)
    {
        // Returns early when no schema with this GUID is registered, the schema object is no
        // longer valid, or its GUID equals Guid.Empty.
        if (Schema.Lookup(_multiLayerStorageGuid) is not { IsValidObject: true, GUID: { } guid } || guid.Equals(Guid.Empty))
        {
            return;
        }

        var esFilter = new ExtensibleStorageFilter(_multiLayerStorageGuid);

        // Only instance elements are scanned; element types are skipped even if they carry the
        // entity.
        var newD = new FilteredElementCollector(doc)
            .WhereElementIsNotElementType()
            .WherePasses(esFilter)
            .ToList();

        // DeleteEntity changes the document, so this needs an open transaction; Schema.Lookup runs
        // again for each element.
        newD.ForEach(e => e.DeleteEntity(Schema.Lookup(_multiLayerStorageGuid)));
    }
    public IList<Element> CollectAllColorAnalysElements(Document doc)
    {
        // Only DirectShape elements that carry an entity of the multilayer schema are returned;
        // the list is empty when none do.
        var esFilter = new ExtensibleStorageFilter(_multiLayerStorageGuid);

        var vProfileColl = new FilteredElementCollector(doc)
            .OfClass(typeof(DirectShape))
            .WherePasses(esFilter).ToList();

        return vProfileColl;
    }
}
