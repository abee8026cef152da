using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace CurbRampCreator.Storage
{
    /// <summary>
    /// Keeps the window's settings (JSON) in one data storage element of the project.
    /// </summary>
    public static class UserFormDataStorage
    {
        public const string GUIDCURBRAMPUSERFORMDATA = "24ffa08f-8547-5e21-a532-40ae27bdff3b";
        private const string FieldName = "RampJsonData";

        /// <summary>
        /// The saved JSON, or an empty string when the project holds none.
        /// </summary>
        public static string GetRampJsonData(Document doc)
        {
            Schema schema = Schema.Lookup(new Guid(GUIDCURBRAMPUSERFORMDATA));
            DataStorage dataStorage = schema == null ? null : FindDataStorage(doc);
            if (dataStorage == null)
                return string.Empty;
            Entity entity = dataStorage.GetEntity(schema);
            if (entity == null || !entity.IsValid())
                return string.Empty;
            return entity.Get<string>(schema.GetField(FieldName)) ?? string.Empty;
        }

        /// <summary>
        /// Runs inside the caller's transaction. With createIfMissing false a project that holds no
        /// saved settings is left as it is.
        /// </summary>
        public static void StorageRampJsonData(Document doc, string json, bool createIfMissing)
        {
            Schema schema = Schema.Lookup(new Guid(GUIDCURBRAMPUSERFORMDATA));
            if (schema == null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid(GUIDCURBRAMPUSERFORMDATA));
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.AddSimpleField(FieldName, typeof(string));
                schemaBuilder.SetSchemaName("CurbRampUserFormData");
                schema = schemaBuilder.Finish();
            }
            DataStorage dataStorage = FindDataStorage(doc);
            if (dataStorage == null)
            {
                if (!createIfMissing)
                    return;
                dataStorage = DataStorage.Create(doc);
            }
            Entity entity = new Entity(schema);
            entity.Set(schema.GetField(FieldName), json);
            dataStorage.SetEntity(entity);
        }

        private static DataStorage FindDataStorage(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(new Guid(GUIDCURBRAMPUSERFORMDATA)))
                .Cast<DataStorage>()
                .FirstOrDefault();
        }
    }
}
