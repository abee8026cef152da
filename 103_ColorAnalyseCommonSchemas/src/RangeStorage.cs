/*
 * Reads and clears range data that elements keep in extensible storage under the
 * MultiTypesRangeStorage schema. Each getter refreshes the schema and reads the element's entity.
 * It then takes the first sub-entity in the TypesOfEnvelopes list whose stored analysis type
 * matches the request. A FullSlopeRangeStorage converter reads ranges, a connected element id or a
 * saved area from that sub-entity. When the entity is not valid or nothing matches, the getters
 * return an empty list, InvalidElementId or 0.0 instead of throwing. The class also lists
 * DirectShape elements that carry the schema and deletes the schema's entities from elements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages.InitialSchemaStorageNS;
using ColorAnalyseCommonSchemas.Misc;

internal sealed partial class RangeStorage : IInitialSchemaStorage
{
    private Schema m_Schema;
    private readonly Guid m_SchemaGuid = new Guid(ProjectGuid.MultiTypesRangeStorage);

    #region Getters
    /// <inheritdoc />
    public IList<RangeElement> GetRange(Element element, AnalysType analysType)
    {
        // The schema field is reassigned on every getter call before it is used.
        m_Schema = CreateSchema();
        var entity = element.GetEntity(m_Schema);
        if (!IsValidEntity(entity))
        {
            return new List<RangeElement>();
        }

        var converter = new FullSlopeRangeStorage();
        // Only the first matching sub-entity is read; later ones with the same analysis type are
        // ignored.
        var entity1 = entity.Get<IList<Entity>>(ProjectFields.TypesOfEnvelopes).FirstOrDefault(e =>
        {
            var analysType1 = converter.ReadAnalysType(e);
            return analysType1 == analysType;
        });

        if (entity1 == null)
        {
            return new List<RangeElement>();
        }

        return converter.ReadRanges(entity1);
    }

    /// <inheritdoc />
    public ElementId GetConnectedElementId(Element element, AnalysType analysType)
    {
        m_Schema = CreateSchema();
        var entity = element.GetEntity(m_Schema);

        if (!IsValidEntity(entity))
        {
            return ElementId.InvalidElementId;
        }

        var converter = new FullSlopeRangeStorage();
        var entity1 = entity.Get<IList<Entity>>(ProjectFields.TypesOfEnvelopes).FirstOrDefault(e =>
        {
            var analysType1 = converter.ReadAnalysType(e);
            return analysType1 == analysType;
        });

        if (!IsValidEntity(entity1))
        {
            return ElementId.InvalidElementId;
        }

        return converter.ReadElementId(entity1);
    }

    public double GetSavedArea(Element element, AnalysType analysType)
    {
        m_Schema = CreateSchema();
        var entity = element.GetEntity(m_Schema);
        if (!IsValidEntity(entity))
        {
            return 0.0;
        }

        var converter = new FullSlopeRangeStorage();
        var entity1 = entity.Get<IList<Entity>>(ProjectFields.TypesOfEnvelopes).FirstOrDefault(e =>
        {
            var analysType1 = converter.ReadAnalysType(e);
            return analysType1 == analysType;
        });
        if (entity1 == null)
        {
            return 0.0;
        }

        return converter.ReadSavedArea(entity1);
    }
    #endregion Getters


    public void EraseOldStorages(Document doc)
    {
        var schema = Schema.Lookup(m_SchemaGuid);
        // If Lookup finds no schema, or the schema is invalid or has an empty GUID, the method
        // stops before changing the document.
        if (schema == null || !schema.IsValidObject || schema.GUID.Equals(Guid.Empty))
        {
            return;
        }

        var eFilter = new ExtensibleStorageFilter(m_SchemaGuid);

        // gets all elements via the FilteredElementCollector
        var collector = new FilteredElementCollector(doc).
                             WhereElementIsNotElementType().
                             WherePasses(eFilter);
        var elements = collector.ToList();

        foreach (var element in elements)
        {
            // DeleteEntity changes the document, so the caller must hold an open transaction.
            element.DeleteEntity(schema);
        }
    }

    public IList<Element> CollectAllColorAnalysElements(Document doc)
    {
        var eFilter = new ExtensibleStorageFilter(m_SchemaGuid);
        // Unlike EraseOldStorages, this returns only DirectShape elements and does not check that
        // the schema is loaded.
        var collector = new FilteredElementCollector(doc)
            .OfClass(typeof(DirectShape))
            .WherePasses(eFilter);

        return collector.ToList();
    }
}
