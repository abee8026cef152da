/*
 * Keeps the points-selection tool's elevation type and added elevation in a Revit document through
 * extensible storage found by a fixed GUID. Get returns PointsSelectionInitialSettings.GetDefault
 * when no storage element or valid entity exists, and otherwise reads the length in feet and casts
 * the int to ElevationType. Save writes both fields into a fresh entity on the existing or a newly
 * created DataStorage, so it needs an open transaction.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;
using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names

internal class PointsSelectionInitialSettingsStorage
{
    /// <summary>
    /// This GUID identifies both the schema and the storage element; a different value would leave
    /// saved settings unreachable.
    /// </summary>
    private Guid _guid = new Guid("F250C52D-5BA2-4177-87F5-0783D19652CE");

    public PointsSelectionInitialSettings Get(Document doc)
    {
        var dataStorage = GetDataStorage(doc);
        if (dataStorage is null)
        {
            return PointsSelectionInitialSettings.GetDefault();
        }

        Schema schema = GetOrCreateSchema();
        Entity dataEntity = dataStorage.GetEntity(schema);
        if (!IsValid(dataEntity))
        {
            return PointsSelectionInitialSettings.GetDefault();
        }

        // The AddElevation field holds the AddElevationValue property, read in feet to match Save.
        double relativeElevation = dataEntity.Get<double>($"{Field.AddElevation}", UnitTypeId.Feet);
        int mode = dataEntity.Get<int>($"{Field.ElevationType}");
        // The constructor takes the elevation type first and the length second, the reverse of the
        // read order above.
        return new PointsSelectionInitialSettings((ElevationType)mode, relativeElevation);
    }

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

        builder.AddSimpleField($"{Field.AddElevation}", typeof(double))
            .SetSpec(SpecTypeId.Length);

        builder.AddSimpleField($"{Field.ElevationType}", typeof(int));

        return builder.Finish();
    }

    private Schema? GetSchema() => Schema.Lookup(_guid);

    private bool IsValid(Entity? entity) =>
        entity is not null && entity.IsValid() && entity.IsValidObject;

    public void Save(Document doc, PointsSelectionInitialSettings settings)
    {
        var entity = new Entity(GetOrCreateSchema());

        entity.Set<int>($"{Field.ElevationType}", (int)settings.ElevationType);
        entity.Set($"{Field.AddElevation}", settings.AddElevationValue, UnitTypeId.Feet);
        // The entity written here replaces any earlier one for this schema on the element, so both
        // fields are set each time.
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
    /// Field names come from these members and must not be renamed once data has been saved.
    /// </summary>
    private enum Field
    {
        AddElevation,
        ElevationType,
    }
}
