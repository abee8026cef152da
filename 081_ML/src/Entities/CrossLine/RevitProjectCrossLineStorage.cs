/*
 * Persists cross-line data in Revit extensible storage. Save creates a DataStorage element whose
 * entity holds the view id, the line's two endpoints, the text note ids, element ids read from the
 * given model curves and the text notes' positions. It then calls SaveAdditionalData, which
 * creates a second DataStorage whose entity points back to the first by id and holds the view
 * direction. SetNewDataForExistingCrossLine finds an existing record by view id and endpoints and
 * rewrites only its note and curve data. Each schema is built on first use when Schema.Lookup
 * finds none, and every write changes model elements, so callers need an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace ML.Entities.CrossLine;

/// <summary>
/// Класс отвечает за управление данными закрепленными по сохраненным осям разбивки
/// </summary>
public class RevitProjectCrossLineStorage : IProjectCrossLineStorage
{
    /// <summary>
    /// Schema of the main cross-line record; SetNewDataForExistingCrossLine rebuilds the same Guid
    /// from the same source for its lookup and filter.
    /// </summary>
    private readonly Guid _DataStorageSchemaGuid = new Guid(l.apb());

    /// <summary>
    /// Schema of the companion record that SaveAdditionalData writes.
    /// </summary>
    private readonly Guid _ModelLinesSchemaGuid = new Guid(l.fz());

    /// <summary>
    /// Создание экземпляра класса <see cref="IProjectCrossLineStorage"/>.
    /// </summary>
    public RevitProjectCrossLineStorage()
    {
    }


    /// <inheritdoc/>
    public void Save(View view, Line line, IList<ElementId> textNotesIds, IEnumerable<ModelCurve> isogypsums,
        XYZ viewDirection)
    {
        var doc = view.Document;
        var dataStorage = DataStorage.Create(doc);

        // Lookup returns null until the schema exists in the session, so the first save builds it
        // and later saves reuse it.
        var schema = Schema.Lookup(_DataStorageSchemaGuid) ?? CreateModelCurvesRelatedInformation();
        var entity = new Entity(schema);

        entity.Set(v.hh(-206039652), view.Id);

        // Length-spec XYZ fields need a unit; Feet matches Revit's internal units, so the
        // endpoints are stored unchanged.
        entity.Set(v.hh(-206039671), line.GetEndPoint(0), UnitTypeId.Feet);
        entity.Set(v.hh(-206039623), line.GetEndPoint(1), UnitTypeId.Feet);

        entity.Set(v.hh(-206039625), textNotesIds);
        entity.Set(v.hh(-206039588), GetElementId(isogypsums));

        // If reading note positions throws, for example when an id does not resolve to a TextNote,
        // the exception is swallowed and the entity is saved without that field.
        try
        {
            entity.Set(v.hh(-206039605),
                GetBasePointsCoordinates(textNotesIds,
                    view.Document), UnitTypeId.Feet);
        }
        catch (Exception e)
        {
            // ignored
        }

        dataStorage.SetEntity(entity);

        // The companion record is linked through the new storage element's id, which exists only
        // after DataStorage.Create.
        SaveAdditionalData(doc, dataStorage.Id, viewDirection);
    }

    /// <inheritdoc/>
    public void SetNewDataForExistingCrossLine(View view, Line line, IList<ElementId> textNotesIds,
        IEnumerable<ModelCurve> isogypsums)
    {
        Element element = null;

        var doc = view.Document;

        var schema = Schema.Lookup(new Guid(l.apb()));
        var collector = new FilteredElementCollector(doc);

        // ExtensibleStorageFilter keeps only DataStorage elements that carry an entity of this
        // schema; the Schema null check below still skips any entity that comes back invalid.
        var dataStorages = collector.OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(new Guid(l.apb()))).ToList();

        foreach (var dataStorage in dataStorages)
        {
            var entity = dataStorage.GetEntity(schema);
            if (entity.Schema == null)
            {
                continue;
            }

            var viewId = entity.Get<ElementId>(v.hh(-206039652));
            if (!viewId.Equals(view.Id))
            {
                continue;
            }

            // A record matches only with the same view and both endpoints equal within Revit's
            // tolerance, in the same order, so a reversed line does not match; the first match
            // wins.
            var start = entity.Get<XYZ>(v.hh(-206039671), UnitTypeId.Feet);
            if (!start.IsAlmostEqualTo(line.GetEndPoint(0)))
            {
                continue;
            }

            var end = entity.Get<XYZ>(v.hh(-206039623), UnitTypeId.Feet);
            if (!end.IsAlmostEqualTo(line.GetEndPoint(1)))
            {
                continue;
            }

            element = dataStorage;
            break;
        }

        // With no matching record the method returns without writing anything.
        if (element == null)
        {
            return;
        }

        // The view id and endpoints stay as stored; only the note ids, curve-derived ids and note
        // positions are replaced.
        var dataEntity = element.GetEntity(schema);
        dataEntity.Set(v.hh(-206039625), textNotesIds);
        dataEntity.Set(v.hh(-206039588), GetElementId(isogypsums));

        try
        {
            dataEntity.Set(v.hh(-206039605),
                GetBasePointsCoordinates(textNotesIds,
                    view.Document), UnitTypeId.Feet);
        }
        catch (Exception e)
        {
            // ignored
        }

        element.SetEntity(dataEntity);
    }

    private IList<XYZ> GetBasePointsCoordinates(IList<ElementId> idsList, Document doc)
    {
        // Positions come back in the same order as the ids; a missing or non-TextNote element
        // makes the cast yield null and the Coord access throw, which both callers catch.
        var coordinatesList = idsList.Select(e => (doc.GetElement(e) as TextNote).Coord).ToList();

        return coordinatesList;
    }

    private Schema CreateModelCurvesRelatedInformation()
    {
        // Field names and types here must match those used by Save and
        // SetNewDataForExistingCrossLine, or Entity.Set and Get throw for the unknown or mistyped
        // field.
        var builder = new SchemaBuilder(_DataStorageSchemaGuid);
        builder.SetSchemaName(v.hh(-206039554));

        builder.AddSimpleField(v.hh(-206039652), typeof(ElementId));
        builder.AddSimpleField(v.hh(-206039671), typeof(XYZ)).SetSpec(SpecTypeId.Length);
        builder.AddSimpleField(v.hh(-206039623), typeof(XYZ)).SetSpec(SpecTypeId.Length);
        builder.AddArrayField(v.hh(-206039625), typeof(ElementId));
        builder.AddArrayField(v.hh(-206039588), typeof(ElementId));
        builder.AddArrayField(v.hh(-206039605), typeof(XYZ)).SetSpec(SpecTypeId.Length);

        var schema = builder.Finish();
        return schema;
    }

    private Schema CreateModelLinesRelatedInformation()
    {
        // Holds the parent storage id, the view direction and ten string fields;
        // SaveAdditionalData sets only the first two, so the strings keep their defaults.
        var builder = new SchemaBuilder(_ModelLinesSchemaGuid);
        builder.SetSchemaName(v.hh(-206039782));

        builder.AddSimpleField(v.hh(-206039760), typeof(ElementId));
        builder.AddSimpleField(v.hh(-206039720), typeof(XYZ)).SetSpec(SpecTypeId.Length);

        builder.AddSimpleField(v.hh(-206039732), typeof(string));
        builder.AddSimpleField(v.hh(-206039685), typeof(string));
        builder.AddSimpleField(v.hh(-206039702), typeof(string));
        builder.AddSimpleField(v.hh(-206039911), typeof(string));
        builder.AddSimpleField(v.hh(-206039928), typeof(string));
        builder.AddSimpleField(v.hh(-206039929), typeof(string));
        builder.AddSimpleField(v.hh(-206039882), typeof(string));
        builder.AddSimpleField(v.hh(-206039899), typeof(string));
        builder.AddSimpleField(v.hh(-206039852), typeof(string));
        builder.AddSimpleField(v.hh(-206039869), typeof(string));


        var schema = builder.Finish();
        return schema;
    }

    /// <inheritdoc/>
    public void SaveAdditionalData(Document doc, ElementId parentDataStorageId, XYZ viewDirection)
    {
        var dataStorage = DataStorage.Create(doc);

        // Each call creates a new companion element, even when one already points to the same
        // parent.
        var schema = Schema.Lookup(_ModelLinesSchemaGuid) ?? CreateModelLinesRelatedInformation();
        var entity = new Entity(schema);

        entity.Set(v.hh(-206039760), parentDataStorageId);
        entity.Set(v.hh(-206039720), viewDirection, UnitTypeId.Feet);


        dataStorage.SetEntity(entity);
    }

    private static IList<ElementId> GetElementId(IEnumerable<ModelCurve> isogypsums)
    {
        // Each curve maps to the id stored on it; Distinct drops repeats and curves without data
        // are filtered out. Example: three curves, two carrying the same id and one with no
        // entity, give a one-item list.
        var elIdsList = isogypsums.Select(e =>
                GetElevationValue(e))
            .Distinct().Where(e => !Equals(e, ElementId.InvalidElementId)).ToList();
        return elIdsList;
    }

    private static ElementId GetElevationValue(ModelCurve modelCurve)
    {
        // The curves' own schema; if it is not loaded in this session, no curve can carry its
        // data, so every curve yields InvalidElementId.
        var schema = Schema.Lookup(new Guid(l.ft()));
        if (schema == null)
        {
            return ElementId.InvalidElementId;
        }

        var dataEntity = modelCurve.GetEntity(schema);
        // GetEntity returns an invalid entity when the curve holds no data of this schema, which
        // IsValid catches.
        if (dataEntity == null || !dataEntity.IsValid())
        {
            return ElementId.InvalidElementId;
        }

        return dataEntity.Get<ElementId>(v.hh(-206039821));
    }
}
