/*
 * Writes a boolean flag into the document's extensible storage as a side effect of construction.
 * It first makes sure the schema with the fixed GUID exists, creating it in its own transaction if
 * needed. A second transaction then finds the first DataStorage element carrying that schema, or
 * creates one, and stores the flag as text in field enableDraw0. A null or invalid document makes
 * the constructor do nothing.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;

namespace CurbRampCreator.Storage
{
    /// <summary>
    /// Provide access to do extensible storage here for the isogypsum updater element
    /// </summary>
    public class IsogypsumUpdateSlabStorageForUpdater
    {
        public const string GUIDISOGYPSUMUPDATERSENABLEFLAG = "ce066a12-bd32-4029-b8be-20c48943c1ba";

        public IsogypsumUpdateSlabStorageForUpdater(Document doc,bool flag)
        {
            if (doc == null) return;
            if (!doc.IsValidObject) return;
            Schema schema = Schema.Lookup(new Guid(GUIDISOGYPSUMUPDATERSENABLEFLAG));

            if (schema == null)
            {
                using (Transaction trans = new Transaction(doc))
                {
                    trans.Start("Create Schema isogypsum updater enable Flag");
                    SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid(GUIDISOGYPSUMUPDATERSENABLEFLAG));
                    schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                    // The schema gets ten string fields, enableDraw0 to enableDraw9, though only
                    // enableDraw0 is written here.
                    for (int i = 0; i < 10; i++)
                    {
                        schemaBuilder.AddSimpleField("enableDraw" + i.ToString(), typeof(string));
                    };
                    schemaBuilder.SetSchemaName("IsogypsumUpdaterEnableFlag");
                    schema = schemaBuilder.Finish();
                    trans.Commit();
                }
            }
            // Any exception in this step is caught and ignored, and the constructor then returns
            // without the flag written.
            try
            {
                using (Transaction trans = new Transaction(doc))
                {
                    trans.Start("Get or create new/existing isogypsum enable flag extensible storage element");
                    // The filter matches only DataStorage elements already holding an entity of
                    // this schema, so a new element is created on the first run and reused
                    // afterwards.
                    DataStorage dataStorage = new FilteredElementCollector(doc)
                                   .OfClass(typeof(DataStorage))
                                   .WherePasses(new ExtensibleStorageFilter(new Guid(GUIDISOGYPSUMUPDATERSENABLEFLAG)))
                                   .Cast<DataStorage>().FirstOrDefault()
                                   ;
                    if (dataStorage == null)
                    {
                        dataStorage = DataStorage.Create(doc);
                        doc.Regenerate();
                    }

                    Entity entity = new Entity(schema);
                    Field f = schema.GetField("enableDraw0");
                    // The flag is stored as the text "True" or "False" because the field is a
                    // string; setting a new Entity replaces any earlier one of this schema on the
                    // element.
                    entity.Set(f, flag.ToString());
                    dataStorage.SetEntity(entity);
                    doc.Regenerate();
                    trans.Commit();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
