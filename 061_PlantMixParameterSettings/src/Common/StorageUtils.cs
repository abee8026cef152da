/*
 * Stores and reads string values on Revit elements through one extensible storage schema,
 * identified by a fixed GUID constant. Document-level callers use SetToDocument and
 * GetFromDocument, which find the first DataStorage element carrying an entity of that schema;
 * when writing, a fresh DataStorage is created if none is found. The schema is looked up again on
 * each access and built on demand only when a write allows it. The result goes into the static
 * _schema field, which every method overwrites. The schema has three named string fields plus ten
 * numbered table fields, so fieldName must be one of those names.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Document = Autodesk.Revit.DB.Document;

namespace PlantMixParameterSettings.Common
{
    public class StorageUtils
    {
        /// <summary>
        /// Shared by all calls and reassigned by GetSchema; callers never rely on its value between
        /// calls because each access looks the schema up again.
        /// </summary>
        private static Schema _schema;

        public StorageUtils()
        {
        }

        /// <summary>
        /// Looks the schema up by GUID; if it is absent or no longer valid and createSchemaAnyway
        /// is true, it builds the schema, and otherwise it returns whatever the lookup gave,
        /// possibly null.
        /// </summary>
        private static Schema GetSchema(bool createSchemaAnyway)
        {
            _schema = Schema.Lookup(new Guid(Constants.MY_CUSTOM_EXTENSIBLE_STORAGE_KEY));

            if ((_schema == null || !_schema.IsValidObject) && createSchemaAnyway)
                CreateSchema();      

            return _schema;
        }

        private static void CreateSchema()
        {
            var schemaBuilder = new SchemaBuilder(new Guid(Constants.MY_CUSTOM_EXTENSIBLE_STORAGE_KEY));
            schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
            schemaBuilder.SetWriteAccessLevel(AccessLevel.Public); 
            schemaBuilder.SetSchemaName(Constants.PLANTING_MIX_PARAMETERS);
            schemaBuilder.AddSimpleField(Constants.JSON_PLANTING_MIX_PARAMETERS, typeof(string));
            schemaBuilder.AddSimpleField(Constants.JSON_MIX_TAG, typeof(string));
            schemaBuilder.AddSimpleField(Constants.JSON_CURRENT_STATE_FOR_EDIT_TAG, typeof(string));

            // Ten table slots, named JSON_TABLES followed by 0 through 9; an index of 10 or more
            // has no field.
            for (int i = 0; i < 10; i++)
            {
                schemaBuilder.AddSimpleField(Constants.JSON_TABLES + i.ToString(), typeof(string));
            }

            _schema = schemaBuilder.Finish();
        }


        /// <summary>
        /// Reuses the first storage element that holds this schema, so repeated writes land on one
        /// element; a new element is created only when none is found, and it is found by later
        /// calls only after SetData attaches an entity to it.
        /// </summary>
        private static DataStorage GetDataStorageFromSchema(Document doc)
        {
	        DataStorage foundDataStorage = FindDataStorage(doc)?? 
                                           CreateNewDataStorage(doc);

            return foundDataStorage;
        }
        public static void SetToDocument(Document doc, string fieldName, string data, bool createStorageAnyway)
        {
	        var myDataStorage = GetDataStorageFromSchema(doc);
            SetData(myDataStorage, fieldName, data, createStorageAnyway);
        }
        /// <summary>
        /// Returns an empty string when no storage element carries the schema, and creates nothing.
        /// </summary>
        public static string GetFromDocument(Document doc, string fieldName)
        {
	        DataStorage myDataStorage = FindDataStorage(doc);
	        return myDataStorage == null ? string.Empty : GetData(myDataStorage, fieldName);
        }
        private static DataStorage CreateNewDataStorage(Document doc)
        {
            var dataStorage = DataStorage.Create(doc);
            return dataStorage;
        }
        private static DataStorage FindDataStorage(Document doc)
        {
            var myDataStorage = new FilteredElementCollector(doc).
                OfClass(typeof(DataStorage)).
                WherePasses(new ExtensibleStorageFilter(new Guid(Constants.MY_CUSTOM_EXTENSIBLE_STORAGE_KEY))).Cast<DataStorage>().FirstOrDefault();
            return myDataStorage;
        }
        /// <summary>
        /// Every exception is swallowed, including one for an unknown field name, so a missing
        /// schema, a missing entity and a failed read all come back as an empty string.
        /// </summary>
        public static string GetData(Element element, string fieldName)
        {
	        try
	        {
		        _schema = GetSchema(false);
		        if (_schema != null)
		        {
			        var entity = element.GetEntity(_schema);
			        if (!IsValid(entity))
				        return string.Empty;

			        return entity.Get<string>(fieldName);
		        }
	        }
	        catch
	        {
	        }

	        return string.Empty;
        }
        /// <summary>
        /// Reuses the element's existing entity so its other fields keep their values, and starts a
        /// new entity only when none is valid; only fieldName is changed before the entity is
        /// written back.
        /// </summary>
        public static void SetData(Element element, string fieldName, string data, bool createStorageAnyway)
        {
	        _schema = GetSchema(createStorageAnyway);
	        var  entity = element.GetEntity(_schema);
	        if (!IsValid(entity))
		        entity = new Entity(_schema);
	        entity.Set(fieldName, data);
	        element.SetEntity(entity);
        }
        /// <summary>
        /// An entity counts only when it is non-null, still a live object, passes Entity.IsValid
        /// and has a schema; an element without this schema gives back an entity that fails these
        /// checks.
        /// </summary>
        private static bool IsValid(Entity entity)
        {
	        return (entity != null && entity.IsValidObject && entity.IsValid() && entity.Schema != null);
        }
	}
}
