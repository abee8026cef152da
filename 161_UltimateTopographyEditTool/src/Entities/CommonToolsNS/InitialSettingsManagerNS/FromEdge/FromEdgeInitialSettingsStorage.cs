/*
 * Reads and writes the from-edge tool's starting options as one extensible-storage entity on a
 * DataStorage element, found by a fixed GUID. Get falls back to FromEdgeInitialSettings.GetDefault
 * when no element or no valid entity exists. Otherwise it reads the int mode, a length in feet and
 * two booleans. Save rebuilds the whole entity, creating the schema and the storage element if
 * they are missing, so it needs an open transaction.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;

internal class FromEdgeInitialSettingsStorage
{
    /// <summary>
    /// Schema and storage lookup both depend on this GUID; changing it makes earlier saved settings
    /// unreachable.
    /// </summary>
    private Guid _guid = new Guid("5BD26A6E-99E8-4A8B-96EE-DE7D2452A658");

    public FromEdgeInitialSettings Get(Document doc)
    {
        var dataStorage = GetDataStorage(doc);
        if (dataStorage is null)
        {
            return FromEdgeInitialSettings.GetDefault();
        }

        Schema schema = GetOrCreateSchema();
        Entity dataEntity = dataStorage.GetEntity(schema);
        if (!IsValid(dataEntity))
        {
            return FromEdgeInitialSettings.GetDefault();
        }

        // The stored int is cast straight to SurfaceFromEdgeSelectionMode, so it relies on the
        // enum's numeric values staying the same between save and load.
        int mode = dataEntity.Get<int>($"{Field.SelectionMode}");
        // This is read in feet to match Save, which keeps the offset numerically unchanged across
        // a round trip.
        double heightOffset = dataEntity.Get<double>($"{Field.HeightOffset}", UnitTypeId.Feet);
        bool chain = dataEntity.Get<bool>($"{Field.Chain}");
        bool contours = dataEntity.Get<bool>($"{Field.Contours}");
        // The contours flag goes before the chain flag to match the constructor's parameter order;
        // swapping them would silently exchange the two settings.
        return new FromEdgeInitialSettings((SurfaceFromEdgeSelectionMode)mode, contours, chain, heightOffset);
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

        builder.AddSimpleField($"{Field.SelectionMode}", typeof(int));

        builder.AddSimpleField($"{Field.HeightOffset}", typeof(double))
            .SetSpec(SpecTypeId.Length);

        builder.AddSimpleField($"{Field.Chain}", typeof(bool));

        builder.AddSimpleField($"{Field.Contours}", typeof(bool));

        return builder.Finish();
    }

    private Schema? GetSchema() => Schema.Lookup(_guid);

    private bool IsValid(Entity? entity) =>
        entity is not null && entity.IsValid() && entity.IsValidObject;

    public void Save(Document doc, FromEdgeInitialSettings settings)
    {
        var entity = new Entity(GetOrCreateSchema());

        entity.Set($"{Field.SelectionMode}", (int)settings.SelectionMode);
        entity.Set($"{Field.HeightOffset}", settings.HeightOffset, UnitTypeId.Feet);
        entity.Set($"{Field.Chain}", settings.IsChain);
        entity.Set($"{Field.Contours}", settings.AreContoursInTopoSelectable);
        // This reuses the first DataStorage found with this schema, or creates one, and overwrites
        // its entity.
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
    /// Field names come from these member names and must stay stable for saved data to be read
    /// back.
    /// </summary>
    private enum Field
    {
        SelectionMode,
        HeightOffset,
        Chain,
        Contours,
    }
}
