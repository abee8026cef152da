/*
 * Keeps point selection settings in a document DataStorage element as an extensible storage
 * entity, whose schema has an elevation value and an elevation type. Get finds the element by
 * schema GUID and rebuilds the settings from it. It falls back to
 * PointsSelectionInitialSettings.GetDefault when the element or its entity is missing or invalid.
 * Save writes both fields onto the found element or onto a new one.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.PointsSelection;

internal class PointsSelectionInitialSettingsStorage {
    #region Public Methods

    public PointsSelectionInitialSettings Get(Document doc) {
        var dataStorage = GetDataStorage(doc);

        if (dataStorage == null) return PointsSelectionInitialSettings.GetDefault();

        var schema = GetOrCreateSchema();
        var entity = dataStorage.GetEntity(schema);

        if (!IsValid(entity)) return PointsSelectionInitialSettings.GetDefault();

        // Stored with the Length spec and read in feet, so a saved 1.5 comes back as 1.5.
        var addElevationValue = entity.Get<double>("AddElevationValue", UnitTypeId.Feet);
        // The int is cast back without a range check, so ElevationType numbering must stay fixed.
        var elevationType = (ElevationType)entity.Get<int>("ElevationType");
        // The constructor takes the type first and the value second, the reverse of the reads
        // above.
        var result = new PointsSelectionInitialSettings(elevationType, addElevationValue);

        return result;
    }

    private Element GetDataStorage(Document document) {
        return new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_guid))
            .FirstElement();
    }

    private Schema GetOrCreateSchema() {
        var schema = GetSchema();
        if (schema == null) {
            schema = CreateSchema();
        }

        return schema;
    }

    private Schema CreateSchema() {
        // The GUID, field names and field types must stay as they are, because entities already
        // saved in documents are read with this schema.
        var schemaBuilder = new SchemaBuilder(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("Entity");
        schemaBuilder.AddSimpleField("AddElevationValue", typeof(double)).SetSpec(SpecTypeId.Length);
        schemaBuilder.AddSimpleField("ElevationType", typeof(int));

        return schemaBuilder.Finish();
    }

    private Schema GetSchema() {
        return Schema.Lookup(_guid);
    }

    private bool IsValid(Entity entity) {
        return entity != null && entity.IsValid() && entity.IsValidObject;
    }

    public void Save(Document doc, PointsSelectionInitialSettings settings) {
        var entity = new Entity(GetOrCreateSchema());

        entity.Set("AddElevationValue", settings.AddElevationValue, UnitTypeId.Feet);
        entity.Set("ElevationType", (int)settings.ElevationType);

        GetOrCreateDataStorage(doc).SetEntity(entity);
    }

    private Element GetOrCreateDataStorage(Document doc) {
        var dataStorage = GetDataStorage(doc);

        if (dataStorage == null) dataStorage = CreateDataStorage(doc);

        return dataStorage;
    }

    private Element CreateDataStorage(Document doc) {
        return DataStorage.Create(doc);
    }

    #endregion

    #region Private Fields

    private Guid _guid = new("5884B7B1-6B21-4081-B474-F69B8B2308BE");

    private enum Field {
        AddElevation,
        ElevationType
    }

    #endregion
}
