/*
 * Stores face settings as an extensible storage entity with two fields on a DataStorage element,
 * which is found by the schema GUID. Get returns defaults when no such element exists or its
 * entity is invalid, and otherwise reads the elevation and the mode. Save builds a fresh entity
 * and attaches it to the existing element or to a newly created one.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromFace;

internal class FromFaceInitialSettingsStorage {
    #region Public Methods

    public FromFaceInitialSettings Get(Document doc) {
        var dataStorage = GetDataStorage(doc);

        if (dataStorage == null) return FromFaceInitialSettings.GetDefault();

        var schema = GetOrCreateSchema();
        var entity = dataStorage.GetEntity(schema);

        if (!IsValid(entity)) return FromFaceInitialSettings.GetDefault();

        // The key HeighOffset must match the name used in CreateSchema and Save exactly. The
        // length is read in feet.
        var heightOffset = entity.Get<double>("HeighOffset", UnitTypeId.Feet);
        // Mode is kept as an int, so AddFaceMode member numbers must not change once settings are
        // saved.
        var mode = (AddFaceMode)entity.Get<int>("Mode");
        var result = new FromFaceInitialSettings(heightOffset, mode);

        return result;
    }

    private Element GetDataStorage(Document document) {
        return new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_guid))
            .FirstElement();
    }

    private Schema GetOrCreateSchema() {
        // Schema.Lookup returns null while the schema is unknown in this session, so even a read
        // may build and register it here.
        var schema = GetSchema();
        if (schema == null) {
            schema = CreateSchema();
        }

        return schema;
    }

    private Schema CreateSchema() {
        var schemaBuilder = new SchemaBuilder(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("Entity");
        schemaBuilder.AddSimpleField("HeighOffset", typeof(double)).SetSpec(SpecTypeId.Length);
        schemaBuilder.AddSimpleField("Mode", typeof(int));

        return schemaBuilder.Finish();
    }

    private Schema GetSchema() {
        return Schema.Lookup(_guid);
    }

    private bool IsValid(Entity entity) {
        return entity != null && entity.IsValid() && entity.IsValidObject;
    }

    /// <summary>
    /// Needs an open transaction, since it may create a DataStorage element and it sets an entity,
    /// replacing any earlier one of this schema on that element.
    /// </summary>
    public void Save(Document doc, FromFaceInitialSettings settings) {
        var entity = new Entity(GetOrCreateSchema());

        entity.Set("HeighOffset", settings.AddElevation, UnitTypeId.Feet);
        entity.Set("Mode", (int)settings.Mode);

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

    private Guid _guid = new("efdb051d-256c-4428-88c5-5420daac7cfd");

    private enum Field {
        Mode,
        HeightOffset
    }

    #endregion
}
