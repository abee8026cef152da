/*
 * Stores the add-points tool's starting values (an absolute elevation, a relative elevation and an
 * elevation type) inside a Revit document through extensible storage tied to one fixed GUID. Get
 * looks for a DataStorage element that carries an entity of that schema and returns defaults when
 * there is none or the entity is invalid. Otherwise it reads both lengths in feet and casts the
 * stored int back to ElevationType. Save fills a fresh entity and attaches it to the existing
 * DataStorage, or to a new one, so it must run inside an open Revit transaction.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.AddPoints;
using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

internal class AddPointsInitialSettingsStorage
{
    /// <summary>
    /// The GUID is both the schema identity and the filter key used to find the storage element. If
    /// it changes, settings already saved in documents can no longer be found and Get returns
    /// defaults.
    /// </summary>
    private Guid _guid = new Guid("024F33B6-AB6A-4B89-83B1-CC99E8584F1B");

    public AddPointsInitialSettings Get(Document doc)
    {
        var dataStorage = GetDataStorage(doc);
        if (dataStorage is null)
        {
            return AddPointsInitialSettings.GetDefault();
        }

        // This line is only reached after a DataStorage carrying this schema was found, so the
        // lookup normally succeeds. GetOrCreateSchema just removes the need for a null check.
        Schema schema = GetOrCreateSchema();
        Entity dataEntity = dataStorage.GetEntity(schema);
        if (!IsValid(dataEntity))
        {
            return AddPointsInitialSettings.GetDefault();
        }

        // Length-spec fields must be read with a length unit. Feet matches the unit used in Save,
        // so values round-trip unchanged; for example, 10.5 saved comes back as 10.5.
        double absoluteElevation = dataEntity.Get<double>($"{Field.AbsoluteElevation}", UnitTypeId.Feet);
        double relativeElevation = dataEntity.Get<double>($"{Field.RelativeElevation}", UnitTypeId.Feet);
        // The cast has no range check, so any stored int becomes an ElevationType, even one with
        // no matching member.
        int mode = dataEntity.Get<int>($"{Field.ElevationType}");
        return new AddPointsInitialSettings(absoluteElevation, relativeElevation, (ElevationType)mode);
    }

    /// <summary>
    /// Only the first matching element is returned, so if a document holds several, Get and Save
    /// use just that one.
    /// </summary>
    private Element? GetDataStorage(Document document) =>
        new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_guid))
            .FirstElement();

    private Schema GetOrCreateSchema()
    {
        Schema? schema = GetSchema();
        return schema is not null ? schema : CreateSchema();
    }

    private Schema CreateSchema()
    {
        var builder = new SchemaBuilder(_guid);
        builder.SetReadAccessLevel(AccessLevel.Public);
        builder.SetWriteAccessLevel(AccessLevel.Public);
        builder.SetSchemaName($"{nameof(UltimateTopographyEditTool)}{nameof(FromEdge)}Schema");

        builder.AddSimpleField($"{Field.AbsoluteElevation}", typeof(double))
            .SetSpec(SpecTypeId.Length);

        builder.AddSimpleField($"{Field.RelativeElevation}", typeof(double))
            .SetSpec(SpecTypeId.Length);

        builder.AddSimpleField($"{Field.ElevationType}", typeof(int));

        return builder.Finish();
    }

    private Schema? GetSchema() => Schema.Lookup(_guid);

    /// <summary>
    /// GetEntity returns an empty entity rather than null when the element lacks this schema;
    /// IsValid() is what catches that case.
    /// </summary>
    private bool IsValid(Entity? entity) =>
        entity is not null && entity.IsValid() && entity.IsValidObject;

    public void Save(Document doc, AddPointsInitialSettings settings)
    {
        // A new entity replaces whatever the element held for this schema, so every field has to
        // be set on each save.
        var entity = new Entity(GetOrCreateSchema());

        entity.Set($"{Field.ElevationType}", (int)settings.ElevationType);
        entity.Set($"{Field.RelativeElevation}", settings.RelativeElevation, UnitTypeId.Feet);
        entity.Set($"{Field.AbsoluteElevation}", settings.AbsoluteElevation, UnitTypeId.Feet);
        GetOrCreateDataStorage(doc).SetEntity(entity);
    }

    private Element GetOrCreateDataStorage(Document doc)
    {
        Element? storage = GetDataStorage(doc);
        return storage is not null ? storage : CreateDataStorage(doc);
    }

    private Element CreateDataStorage(Document doc)
    {
        return DataStorage.Create(doc);
    }

    /// <summary>
    /// The member names are the stored field names. Renaming a member stops Get from finding the
    /// fields in data saved under the old names.
    /// </summary>
    private enum Field
    {
        AbsoluteElevation,
        RelativeElevation,
        ElevationType,
    }
}
