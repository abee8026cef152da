/*
 * Persists the from-face tool's elevation offset and mode on a DataStorage element through an
 * extensible-storage schema keyed by a fixed GUID. Get returns defaults when no element or no
 * valid entity is found, and otherwise reads a length in feet and an int mode. Save writes both
 * fields into a new entity on the existing or a newly created element, so it needs an open
 * transaction.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;

internal class FromFaceInitialSettingsStorage
{
    private Guid _guid = new Guid("DF373213-50A5-44CD-B403-EA67925614BF");

    public FromFaceInitialSettings Get(Document doc)
    {
        var dataStorage = GetDataStorage(doc);
        if (dataStorage is null)
        {
            return FromFaceInitialSettings.GetDefault();
        }

        Schema schema = GetOrCreateSchema();
        Entity dataEntity = dataStorage.GetEntity(schema);
        if (!IsValid(dataEntity))
        {
            return FromFaceInitialSettings.GetDefault();
        }

        // The HeightOffset field holds the settings' AddElevation value, which Save writes in
        // feet.
        double relativeElevation = dataEntity.Get<double>($"{Field.HeightOffset}", UnitTypeId.Feet);
        int mode = dataEntity.Get<int>($"{Field.Mode}");
        // The int is cast to AddFaceMode without checking that it names a defined member.
        return new FromFaceInitialSettings(relativeElevation, (AddFaceMode)mode);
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
        builder.SetSchemaName($"{nameof(UltimateTopographyEditTool)}{nameof(FromFace)}Schema");

        builder.AddSimpleField($"{Field.HeightOffset}", typeof(double))
            .SetSpec(SpecTypeId.Length);

        builder.AddSimpleField($"{Field.Mode}", typeof(int));

        return builder.Finish();
    }

    private Schema? GetSchema() => Schema.Lookup(_guid);

    private bool IsValid(Entity? entity) =>
        entity is not null && entity.IsValid() && entity.IsValidObject;

    public void Save(Document doc, FromFaceInitialSettings settings)
    {
        var entity = new Entity(GetOrCreateSchema());

        entity.Set<int>($"{Field.Mode}", (int)settings.Mode);
        entity.Set($"{Field.HeightOffset}", settings.AddElevation, UnitTypeId.Feet);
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

    private enum Field
    {
        Mode,
        /// <summary>
        /// These member names are the stored field names, so renaming one breaks reading previously
        /// saved data.
        /// </summary>
        HeightOffset,
    }
}
