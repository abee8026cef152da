/*
 * Marks a Revit family type with a stored flag through Extensible Storage, under a schema separate
 * from the filled-region one. GetStorageIfExist finds the schema by its GUID and builds it only
 * when asked. IsSymbolSizeExists reads the flag, SetSymbolSizeExisting sets it to true, and
 * CleanStorage deletes the entity, so the mark is cleared by deleting rather than by writing
 * false. Reading never creates the schema, and both writing methods change the element and need an
 * open transaction.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace PlantingFamilyManager.Storages
{
    public static class EnvPlantingManagerSymbolSize
    {
        /// <summary>
        /// This differs from the filled-region GUID, so entities of the two schemas sit side by
        /// side on the same symbol even though many field names repeat.
        /// </summary>
        public const string FAMILYMANAGERSYMBOLSIZESTORAGEGUID = "14CFC2F9-8100-4892-84F6-17AC0BCA9075";

        public static Schema GetStorageIfExist(Document doc, bool toCreate)
        {
            var storageGuid = FAMILYMANAGERSYMBOLSIZESTORAGEGUID;
            // Null here means no schema with this GUID is registered yet; without toCreate that
            // null is returned.
            Schema schema = Schema.Lookup(new Guid(storageGuid));
            //If returns null, we will create and return the new schema
            if (schema == null && toCreate == true)
            {
                //The Guid must be string-formated
                var schemaBuilder = new SchemaBuilder(new Guid(storageGuid));

                //Set access level
                schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

                //We May create and store various kinds of data, each stored by a predefined data type (or a builtin type) | Single is usually used by Schema
                schemaBuilder.AddSimpleField("isSymbolSizeExists", typeof(bool));
                // isSymbolSizeExists is the only bool field; the ten string fields added after it
                // are not touched by this class.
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
                schemaBuilder.SetSchemaName("PlantingEnvManagerSymbolSizeView");

                // Once it is finished, the schema is registered and later Lookup calls return it.
                schema = schemaBuilder.Finish();
            }

            return schema;
        }

        public static Guid GetStorageGuid()
        {
            var storageGuid = new Guid(FAMILYMANAGERSYMBOLSIZESTORAGEGUID);
            return storageGuid;
        }

        public static bool IsSymbolSizeExists(Document doc, ElementId symbolId)
        {
            //Get the data stored in the Extensible Storage (also within the FamilySymbol)
            bool isSymbolSizeExists = false;
            // The result stays false for a null id, an unregistered schema, an element that is not
            // a FamilySymbol, or a symbol without this entity, so "not marked" and "never set up"
            // read the same.
            if (symbolId != null)
            {
                Schema schema = EnvPlantingManagerSymbolSize.GetStorageIfExist(doc, false);
                if (schema != null)
                {
                    var symbol = doc.GetElement(symbolId) as FamilySymbol;

                    if (symbol != null)
                    {

                        var field = schema.GetField("isSymbolSizeExists");

                        //Check if the Entity(Data) of the current Schema exists from the selected FamilySymbol
                        if (symbol.GetEntity(schema).Schema != null)
                        {
                            var storedEntity = symbol.GetEntity(schema);
                            // The type argument has to match the bool type the field was declared
                            // with.
                            isSymbolSizeExists = storedEntity.Get<bool>(field);
                        }
                    }
                }
            }
            return isSymbolSizeExists;

        }

        /// <summary>
        /// This writes true every time; no parameter carries the value. With isCreate false and no
        /// registered schema, the call does nothing.
        /// </summary>
        public static void SetSymbolSizeExisting(Document doc, ElementId symbolId, bool isCreate)
        {
            //Save data to selected family symbol
            if (symbolId != null)
            {
                Schema schema = EnvPlantingManagerSymbolSize.GetStorageIfExist(doc, isCreate);
                if (schema != null)
                {
                    var symbol = doc.GetElement(symbolId) as FamilySymbol;
                    if (symbol != null)
                    {
                        var field = schema.GetField("isSymbolSizeExists");

                        Entity storedEntity;
                        //Check if the Entity(Data) of the current Schema exists from the selected FamilySymbol
                        if (symbol.GetEntity(schema).Schema == null)
                        {
                            storedEntity = new Entity(schema);
                        }
                        else
                        {
                            // Reusing the stored entity keeps the values of its string fields.
                            storedEntity = symbol.GetEntity(schema);
                        }

                        storedEntity.Set(field, true);
                        // Replaces any earlier entity of this schema on the symbol, so the caller
                        // needs an open transaction.
                        symbol.SetEntity(storedEntity);
                    }
                }
            }
        }

        /// <summary>
        /// Deleting the entity is how the flag goes back to false: IsSymbolSizeExists then finds no
        /// entity and returns its default.
        /// </summary>
        public static void CleanStorage(Document doc, ElementId symbolId)
        {
            if (symbolId != null)
            {
                Schema schema = EnvPlantingManagerSymbolSize.GetStorageIfExist(doc, false);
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
