/*
 * Saves plugin settings as JSON strings in Revit extensible storage, using two schemas identified
 * by fixed GUIDs. The first class attaches its entity to a given element. The second keeps its
 * entity on a DataStorage element that it finds or creates in the document. Reads never register a
 * schema, so they return an empty string until a write with isCreate true has done so. Only the
 * JSON field of each schema is read or written here; the other declared fields stay unset by this
 * code.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using VALRARO.MVVM.VM;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;

namespace VALRARO.Storage
{
    public static class EnvWallLayoutSettingsStorage
    {
        /// <summary>
        /// Schema.Lookup finds saved data by this value, so changing it makes previously stored
        /// entities unreachable.
        /// </summary>
        public const string WALLLAYOUTSETTINGSGUID = "0ab5ea1b-2f45-49aa-90a9-440f4edf93ae";

        /// <summary>
        /// Returns the registered schema, or builds and registers it when it is missing and
        /// toCreate is true. When toCreate is false, a missing schema gives null, and every caller
        /// in this class treats null as no data.
        /// </summary>
        public static Schema GetStorageIfExist(bool toCreate)
        {
            string guid = WALLLAYOUTSETTINGSGUID;
            Schema schema = Schema.Lookup(new System.Guid(guid));
            if (schema == null && toCreate)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(new System.Guid(guid));
                // Only the read access level is set here.
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                // Every field is a string, and a schema cannot change once Finish registers it, so
                // adding or renaming a field needs a new GUID.
                schemaBuilder.AddSimpleField("jsonWallLayoutData", typeof(string));
                schemaBuilder.AddSimpleField("direction", typeof(string));
                schemaBuilder.AddSimpleField("isExterior", typeof(string));
                schemaBuilder.AddSimpleField("isAllLayers", typeof(string));
                schemaBuilder.AddSimpleField("isAllAreas", typeof(string));
                schemaBuilder.AddSimpleField("isRoomBoundary", typeof(string));
                schemaBuilder.AddSimpleField("isReverseDirection", typeof(string));
                schemaBuilder.AddSimpleField("topOrBase", typeof(string));
                schemaBuilder.AddSimpleField("baseOffset", typeof(string));
                schemaBuilder.AddSimpleField("wallLayoutOffset", typeof(string));
                schemaBuilder.AddSimpleField("areaTagPosition", typeof(string));
                schemaBuilder.SetSchemaName("RENTEVAN_WallLayoutSettings");
                schema = schemaBuilder.Finish();
            }
            return schema;
        }

        public static Guid GetStorageGuid()
        {
            Guid guid = new Guid(WALLLAYOUTSETTINGSGUID);
            return guid;
        }

        /// <summary>
        /// Returns an empty string when the schema is not registered, the element is null, or the
        /// element has no entity of this schema.
        /// </summary>
        public static string GetWallLayoutJsonData(Element element)
        {
            string wallLayoutJson = string.Empty;
            var schema = GetStorageIfExist(false); 
            if (schema != null)
            {
                if (element != null)
                {
                    var field = schema.GetField("jsonWallLayoutData");
                    // An entity whose Schema is null is taken to mean the element holds no data of
                    // this schema.
                    if (element.GetEntity(schema).Schema != null)
                    {
                        var e = element.GetEntity(schema);
                        wallLayoutJson = e.Get<string>(field);
                    }
                }
            }
            return wallLayoutJson;
        }

        /// <summary>
        /// The element's existing entity is reused, so other fields already set on it are kept;
        /// otherwise a new entity is started. With isCreate false and no registered schema, nothing
        /// is written. SetEntity changes the model, so an open transaction is needed.
        /// </summary>
        public static void StorageWallLayoutJsonData(Element element, string jsonWallLayoutData, bool isCreate)
        {
            var schema = GetStorageIfExist(isCreate);
            Entity entity;
            if (schema != null)
            {
                if (element != null)
                {
                    var field = schema.GetField("jsonWallLayoutData");
                    if (element.GetEntity(schema).Schema == null)
                    {
                        entity = new Entity(schema);
                    }
                    else entity = element.GetEntity(schema);
                    entity.Set(field, jsonWallLayoutData);
                    // SetEntity stores the entity on the element and replaces any earlier entity
                    // of this schema.
                    element.SetEntity(entity);
                }               
            }
           
        }

        /// <summary>
        /// True only when the schema is registered, the element is not null, and the element
        /// carries an entity of the schema.
        /// </summary>
        public static bool DoesElementHaveStorage(Element element)
        {
            var schema = GetStorageIfExist(false);
            if (schema != null)
            {
                if (element != null)
                { 
                    return element.GetEntity(schema).Schema != null;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Follows the same pattern as the element storage, but the JSON lives on a document-level
    /// DataStorage element, so each document holds a single value that all callers read.
    /// </summary>
    public class EnvWallLayoutVerticalScaleSettingsStorage
    {
        //data storage
        public const string VERTICALSCALEDATASTORAGEGUID = "7dfd8784-2c34-49ad-a87c-67af5d4e7377";

        public EnvWallLayoutVerticalScaleSettingsStorage() { }

        /// <summary>
        /// Same field layout as the element schema under a different GUID and name. A missing
        /// schema is registered only when toCreate is true.
        /// </summary>
        public static Schema GetStorageIfExist(bool toCreate)
        {
            string guid = VERTICALSCALEDATASTORAGEGUID;
            Schema schema = Schema.Lookup(new System.Guid(guid));
            if (schema == null && toCreate)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder(new System.Guid(guid));
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                schemaBuilder.AddSimpleField("jsonVerticalScaleData", typeof(string));
                schemaBuilder.AddSimpleField("direction", typeof(string));
                schemaBuilder.AddSimpleField("isExterior", typeof(string));
                schemaBuilder.AddSimpleField("isAllLayers", typeof(string));
                schemaBuilder.AddSimpleField("isAllAreas", typeof(string));
                schemaBuilder.AddSimpleField("isRoomBoundary", typeof(string));
                schemaBuilder.AddSimpleField("isReverseDirection", typeof(string));
                schemaBuilder.AddSimpleField("topOrBase", typeof(string));
                schemaBuilder.AddSimpleField("baseOffset", typeof(string));
                schemaBuilder.AddSimpleField("wallLayoutOffset", typeof(string));
                schemaBuilder.AddSimpleField("areaTagPosition", typeof(string));
                schemaBuilder.SetSchemaName("RENTEVAN_WallLayoutVerticalScaleSettings");
                schema = schemaBuilder.Finish();
            }
            return schema;
        }



        public static Guid GetStorageGuid()
        {
            Guid guid = new Guid(VERTICALSCALEDATASTORAGEGUID);
            return guid;
        }
        /// <summary>
        /// Reads the JSON from the first DataStorage carrying this schema. It returns an empty
        /// string when the schema, the storage element or its entity is missing.
        /// </summary>
        public static string GetVerticalScaleJsonData(Document doc)
        {
            string verticalScaleJson = string.Empty;
            var schema = GetStorageIfExist(false); ;
            if (schema!=null)
            {
                // ExtensibleStorageFilter keeps only DataStorage elements that hold an entity with
                // this GUID. If several match, FirstOrDefault takes whichever one the collector
                // yields first.
                DataStorage dataStorage = new FilteredElementCollector(doc)
                .OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(new Guid(VERTICALSCALEDATASTORAGEGUID)))
                .Cast<DataStorage>()
                .FirstOrDefault();
                if (dataStorage != null)
                {
                    var field = schema.GetField("jsonVerticalScaleData");
                    if (dataStorage.GetEntity(schema).Schema != null)
                    {
                        var e = dataStorage.GetEntity(schema);
                        verticalScaleJson = e.Get<string>(field);
                    }
                }
            }
            return verticalScaleJson;
        }

        /// <summary>
        /// Writes the JSON to the document's DataStorage and creates that element when none carries
        /// this schema yet. Creating the element and setting its entity both modify the document,
        /// so the call needs an open transaction.
        /// </summary>
        public static void StorageVerticalScaleJsonData(Document doc, string jsonVerticalScaleData, bool isCreate)
        {
            DataStorage dataStorage;
            var schema = GetStorageIfExist(isCreate);
            Entity entity;
            if (schema!=null)
            {
                // This uses the same lookup as the read path, so a later read finds the element
                // written here.
                dataStorage = new FilteredElementCollector(doc)
              .OfClass(typeof(DataStorage))
              .WherePasses(new ExtensibleStorageFilter(new Guid(VERTICALSCALEDATASTORAGEGUID)))
              .Cast<DataStorage>()
              .FirstOrDefault();

                if (dataStorage == null)
                {
                    dataStorage = DataStorage.Create(doc);
                    doc.Regenerate();
                }
                if (dataStorage != null)
                {
                    var field = schema.GetField("jsonVerticalScaleData");
                    // A newly created storage element has no entity yet, so this branch builds
                    // one.
                    if (dataStorage.GetEntity(schema).Schema == null)
                    {
                        entity = new Entity(schema);
                    }
                    else entity = dataStorage.GetEntity(schema);
                    entity.Set(field, jsonVerticalScaleData);
                    dataStorage.SetEntity(entity);
                }
            }
           
        }
        }
    }
