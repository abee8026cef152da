/*
 * Stores a boolean as text in extensible storage on a DataStorage element, doing all the work
 * inside the constructor and its own transaction. The schema, with ten public-read string fields
 * Field_0 to Field_9, and the DataStorage element are created on first use and found again by the
 * schema GUID afterwards, so repeated calls overwrite the one value in Field_0.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using ModifyTopography.Common.Settings;
using ModifyTopography.Storages;

namespace ModifyTopography.Updaters
{
    internal class ThirdPartyStorage
    {
        private string _fieldName = "Field_0";
        private string _schemaName = "ObjectOutlineUpdaterEnableFlagStorage";

        public ThirdPartyStorage(Document doc, bool flag)
        {
            // A null or invalid document is left untouched.
            if (doc?.IsValidObject != true)
                return;

            using (var trans = new Transaction(doc))
            {
                trans.Start("Set data");

                var dataStorage = GetOrCreateDataStorage(doc);

                var schema = Schema.Lookup(Guids.GuidObjectOutlineUpdatersEnableFlag);

                if (schema == null)
                {
                    var schemaBuilder = new SchemaBuilder(Guids.GuidObjectOutlineUpdatersEnableFlag);

                    schemaBuilder.SetReadAccessLevel(AccessLevel.Public);

                    for (int i = 0; i < 10; i++)
                        schemaBuilder.AddSimpleField($"Field_{i}", typeof(string));

                    schemaBuilder.SetSchemaName(_schemaName);

                    schema = schemaBuilder.Finish();
                }

                try
                {
                    // An existing entity is reused so its other fields keep their values;
                    // otherwise a fresh entity is made.
                    var entity = dataStorage.GetEntity(schema).Schema == null
                        ? new Entity(schema)
                        : dataStorage.GetEntity(schema);


                    var fieldOne = schema.GetField(_fieldName);
                    // bool.ToString() writes the text True or False.
                    entity.Set(fieldOne, flag.ToString());

                    dataStorage.SetEntity(entity);
                    doc.Regenerate();
                }
                catch (Exception e)
                {
                }

                // Commit runs even when writing the entity failed, keeping any schema or
                // DataStorage just created.
                trans.Commit();
            }
        }

        private static DataStorage GetOrCreateDataStorage(Document doc)
        {
            return GetDataStorage(doc) ?? CreateDataStorge(doc);
        }

        private static DataStorage CreateDataStorge(Document doc)
        {
            return DataStorage.Create(doc);
        }

        /// <summary>
        /// Returns the first DataStorage carrying an entity of this schema, or null, which makes
        /// GetOrCreateDataStorage create one.
        /// </summary>
        private static DataStorage GetDataStorage(Document doc)
        {
            return new FilteredElementCollector(doc).OfClass(typeof(DataStorage))
                .WherePasses(
                    new ExtensibleStorageFilter(Guids.GuidObjectOutlineUpdatersEnableFlag)).Cast<DataStorage>()
                .FirstOrDefault();
        }
    }
}
