/*
 * Keeps edge settings in the Revit document as an extensible storage entity on a DataStorage
 * element, which is found by the schema GUID. Get and Save both get the schema through
 * GetOrCreateSchema. Get reads the four fields back into a settings object, and falls back to
 * defaults when there is no element or the entity is invalid. Save writes the fields onto the
 * first matching element, and creates that element if none exists.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSettingsManagerNS.FromEdge;

internal class FromEdgeInitialSettingsStorage
{
    #region Public Methods

    public FromEdgeInitialSettings Get(Document doc)
    {
        var dataStorage = GetDataStorage(doc);

        if (dataStorage == null) return FromEdgeInitialSettings.GetDefault();

        var schema = GetOrCreateSchema();
        var entity = dataStorage.GetEntity(schema);

        if (!IsValid(entity)) return FromEdgeInitialSettings.GetDefault();

        // The enum is stored as its number and cast straight back, so its member numbers must stay
        // stable across saves.
        var selectionMode = (SurfaceFromEdgeSelectionMode)entity.Get<int>("SelectionMode");
        // Written and read in feet, the internal length unit, so the value round-trips unchanged.
        var heightOffset = entity.Get<double>("HeightOffset", UnitTypeId.Feet);
        var isChain = entity.Get<bool>("Chain");
        var contours = entity.Get<bool>("Contours");

        // The constructor takes contours before chain, the reverse of the read order above.
        var result = new FromEdgeInitialSettings(selectionMode, contours, isChain, heightOffset);

        return result;
    }

    private Element GetDataStorage(Document document)
    {
        // FirstElement yields null when no DataStorage holds an entity of this schema, and only
        // the first match is used.
        return new FilteredElementCollector(document)
            .OfClass(typeof(DataStorage))
            .WherePasses(new ExtensibleStorageFilter(_guid))
            .FirstElement();
    }

    private Schema GetOrCreateSchema()
    {
        var schema = GetSchema();

        if (schema == null) schema = CreateSchema();

        return schema;
    }

    private Schema CreateSchema()
    {
        var schemaBuilder = new SchemaBuilder(_guid);
        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
        schemaBuilder.SetWriteAccessLevel(AccessLevel.Public);
        schemaBuilder.SetSchemaName("Entity");
        schemaBuilder.AddSimpleField("SelectionMode", typeof(int));
        schemaBuilder.AddSimpleField("HeightOffset", typeof(double)).SetSpec(SpecTypeId.Length);
        schemaBuilder.AddSimpleField("Chain", typeof(bool));
        schemaBuilder.AddSimpleField("Contours", typeof(bool));

        return schemaBuilder.Finish();
    }

    private Schema GetSchema()
    {
        return Schema.Lookup(_guid);
    }

    private bool IsValid(Entity entity)
    {
        return entity != null && entity.IsValid() && entity.IsValidObject;
    }

    /// <summary>
    /// DataStorage.Create and SetEntity modify the document, so this needs an open transaction.
    /// SetEntity replaces any entity of the same schema already on the element.
    /// </summary>
    public void Save(Document doc, FromEdgeInitialSettings settings)
    {
        var entity = new Entity(GetOrCreateSchema());

        entity.Set("SelectionMode", (int)settings.SelectionMode);
        entity.Set("HeightOffset", settings.HeightOffset, UnitTypeId.Feet);
        entity.Set("Chain", settings.IsChain);
        entity.Set("Contours", settings.AreContoursInTopoSelectable);

        GetOrCreateDataStorage(doc).SetEntity(entity);
    }

    private Element GetOrCreateDataStorage(Document doc)
    {
        var dataStorage = GetDataStorage(doc);

        if (dataStorage == null) dataStorage = CreateDataStorage(doc);

        return dataStorage;
    }

    private Element CreateDataStorage(Document doc)
    {
        return DataStorage.Create(doc);
    }

    #endregion

    #region Private Fields

    private Guid _guid = new("A29D470F-BB2A-462F-B3C2-CA64221D70EA");

    private enum Field
    {
        SelectionMode,
        HeightOffset,
        Chain,
        Contours
    }

    #endregion
}
