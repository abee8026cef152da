using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace RevitFloorHoleCaps
{
    /// <summary>
    /// Keeps the side offset as JSON in a data storage element of its own schema; Store must run
    /// inside an open transaction.
    /// </summary>
    internal sealed class DefaultSideOffsetSettingsFactory : SideOffsetSettingsFactory
    {
        private static readonly Guid SchemaGuid = new Guid("5E2D019B-B95B-4E1E-A67B-E75D3037D4C2");
        private const string FieldName = "SideOffsetSettings";

        public void Store(Document document, SideOffsetSettings settings)
        {
            var schema = Schema.Lookup(SchemaGuid) ?? CreateSchema();
            var storage = Find(document) ?? DataStorage.Create(document);
            var entity = new Entity(schema);
            entity.Set(FieldName, settings.ToJson());
            storage.SetEntity(entity);
        }

        public SideOffsetSettings Retreive(Document document)
        {
            var schema = Schema.Lookup(SchemaGuid);
            var storage = schema == null ? null : Find(document);
            var json = storage?.GetEntity(schema).Get<string>(FieldName);
            return string.IsNullOrEmpty(json) ? SideOffsetSettings.CreateDefault() : SideOffsetSettings.FromJson(json);
        }

        private static DataStorage Find(Document document) =>
            new FilteredElementCollector(document)
                .OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(SchemaGuid))
                .Cast<DataStorage>()
                .FirstOrDefault();

        private static Schema CreateSchema()
        {
            var builder = new SchemaBuilder(SchemaGuid);
            builder.SetSchemaName(FieldName);
            builder.AddSimpleField(FieldName, typeof(string));
            return builder.Finish();
        }
    }
}
