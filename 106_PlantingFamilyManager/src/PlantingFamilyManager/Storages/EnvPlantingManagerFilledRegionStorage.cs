/*
 * Keeps a JSON string on a Revit family type through Extensible Storage. GetStorageIfExist looks
 * up the schema by its fixed GUID and builds it only when asked to. The other methods fetch the
 * FamilySymbol by id and then read, write or delete this schema's entity on it. Reads pass false,
 * so they never register the schema and return empty when it does not exist yet, while the writer
 * lets its caller choose through isCreate.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace PlantingFamilyManager.Storages
{
    public static class EnvPlantingManagerFilledRegionStorage
    {
        /// <summary>
        /// Both Lookup and the builder use this GUID, so changing it leaves entities saved under
        /// the old value unreachable from these methods.
        /// </summary>
        public const string FAMILYMANAGERFILLEDREGIONSTORAGEGUID = "89F90374-2158-4860-BF9C-205EE73C296E";

        public static Schema GetStorageIfExist(Document doc, bool toCreate)
        {
            var storageGuid = FAMILYMANAGERFILLEDREGIONSTORAGEGUID;
            // This is null when no schema with this GUID is registered yet; with toCreate false
            // that null goes back to the caller.
            Schema schema = Schema.Lookup(new Guid(storageGuid));
            //If returns null, we will create and return the new schema
            if (schema == null && toCreate == true)
            {
                //The Guid must be string-formated
                var schemaBuilder = new SchemaBuilder(new Guid(storageGuid));

                //Set access level
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

                //We May create and store various kinds of data, each stored by a predefined data type (or a builtin type) | Single is usually used by Schema

                schemaBuilder.AddSimpleField("jsonFilledRegionData", typeof(string));
                // All eleven fields are strings, but the methods in this class read and write only
                // jsonFilledRegionData, so the others keep their defaults on entities created
                // here.
                schemaBuilder.AddSimpleField("filledRegionIdsByPath", typeof(string));
                schemaBuilder.AddSimpleField("scheduleFieldNames", typeof(string));
                schemaBuilder.AddSimpleField("categoryNameKey", typeof(string));
                schemaBuilder.AddSimpleField("categoryNameNo", typeof(string));
                schemaBuilder.AddSimpleField("categoryNameName", typeof(string));
                schemaBuilder.AddSimpleField("categoryNameSynonymous", typeof(string));
                schemaBuilder.AddSimpleField("categoryNameLatin", typeof(string));
                schemaBuilder.AddSimpleField("categoryNameBotanical", typeof(string));
                schemaBuilder.AddSimpleField("categoryNameOrigin", typeof(string));
                schemaBuilder.AddSimpleField("categoryNameComments", typeof(string));

                //Set name of the schema
                schemaBuilder.SetSchemaName("PlantingEnvManagerFilledRegionView");

                // Finish registers the schema, so later Lookup calls with the same GUID find it
                // instead of building it again.
                schema = schemaBuilder.Finish();
            }

            return schema;
        }

        public static Guid GetStorageGuid()
        {
            var storageGuid = new Guid(FAMILYMANAGERFILLEDREGIONSTORAGEGUID);
            return storageGuid;
        }

        public static string GetJsonData(Document doc, ElementId symbolId)
        {
            //Get the data stored in the Extensible Storage (also within the FamilySymbol)
            string jsonFilledRegionData = string.Empty;
            // The result stays string.Empty when the id is null, the schema is not registered, the
            // element is not a FamilySymbol, or the symbol has no entity for this schema.
            if (symbolId != null)
            {
                Schema schema = EnvPlantingManagerFilledRegionStorage.GetStorageIfExist(doc, false);
                if (schema != null)
                {
                    // The as-cast turns any other element type into null, which falls through to
                    // the empty result.
                    var symbol = doc.GetElement(symbolId) as FamilySymbol;

                    if (symbol != null)
                    {

                        var field = schema.GetField("jsonFilledRegionData");

                        //Check if the Entity(Data) of the current Schema exists from the selected FamilySymbol
                        if (symbol.GetEntity(schema).Schema != null)
                        {
                            // This is reached only when the symbol already carries an entity of
                            // this schema; the check above treats a returned entity with a null
                            // Schema as nothing stored.
                            var storedEntity = symbol.GetEntity(schema);
                            jsonFilledRegionData = storedEntity.Get<string>(field);
                        }
                    }
                }
            }
            return jsonFilledRegionData;

        }

        /// <summary>
        /// Writes jsonFilledRegionData on the symbol. With isCreate false and no registered schema,
        /// nothing is written. It changes the element, so the caller must have a Revit transaction
        /// open.
        /// </summary>
        public static void StorageJsonData(Document doc, ElementId symbolId, string jsonFilledRegionData, bool isCreate)
        {
            //Save data to selected family symbol
            if (symbolId != null)
            {
                Schema schema = EnvPlantingManagerFilledRegionStorage.GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    var symbol = doc.GetElement(symbolId) as FamilySymbol;
                    if (symbol != null)
                    {
                        var field = schema.GetField("jsonFilledRegionData");

                        Entity storedEntity;
                        //Check if the Entity(Data) of the current Schema exists from the selected FamilySymbol
                        if (symbol.GetEntity(schema).Schema == null)
                        {
                            // A fresh entity carries only the JSON value set below.
                            storedEntity = new Entity(schema);
                        }
                        else
                        {
                            // Reusing the stored entity keeps whatever its other fields already
                            // hold.
                            storedEntity = symbol.GetEntity(schema);
                        }

                        storedEntity.Set(field, jsonFilledRegionData);
                        // SetEntity stores the entity on the element and replaces any earlier
                        // entity of the same schema.
                        symbol.SetEntity(storedEntity);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the whole entity for this schema, all eleven fields and not just the JSON, and
        /// does nothing when the schema or the entity is absent; it needs an open transaction.
        /// </summary>
        public static void CleanStorage(Document doc, ElementId symbolId)
        {
            if (symbolId != null)
            {
                Schema schema = EnvPlantingManagerFilledRegionStorage.GetStorageIfExist(doc, false);
                if (schema != null)
                {
                    var symbol = doc.GetElement(symbolId) as FamilySymbol;
                    if (symbol != null)
                    {
                        if (symbol.GetEntity(schema).Schema != null)
                        {
                            symbol.DeleteEntity(schema);
                        }
                    }
                }
            }
        }

    }
}
