namespace ExportLandXmlIoC; // the export's own classes: other parts hold global classes of the same names
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

internal sealed class GuidSetting : ModelUpdater
{
    /// <summary>
    /// The Guid stays all zeros unless it is set elsewhere.
    /// </summary>
    private Guid _schemaGuid = new Guid("00000000-0000-0000-0000-000000000000");

    /// <summary>
    /// The mode is kept as its JSON on the project information, under the settings schema.
    /// </summary>
    public void Update(Document document, SelectionTypeSettings selectionSettings)
    {
        var entity = new Entity(GetSchema());
        entity.Set("SelectionType", selectionSettings.ToJson());
        document.ProjectInformation.SetEntity(entity);
    }

    /// <summary>
    /// A document that keeps no mode starts with the single pick.
    /// </summary>
    public SelectionTypeSettings GetSelectionType(Document document)
    {
        Entity entity = document.ProjectInformation.GetEntity(GetSchema());
        return entity.IsValid() ? SelectionTypeSettings.FromJson(entity.Get<string>("SelectionType")) : SelectionTypeSettings.CreateSingle();
    }

    private Schema GetSchema()
    {
        Schema schema = Schema.Lookup(_schemaGuid);
        if (schema != null)
            return schema;

        var builder = new SchemaBuilder(_schemaGuid);
        builder.SetSchemaName("ExportLandXmlSettings");
        builder.AddSimpleField("SelectionType", typeof(string));
        return builder.Finish();
    }
}
