/*
 * Writes a boolean flag into the document's extensible storage when the object is constructed. The
 * schema is looked up by a fixed GUID and built when absent. A DataStorage element carrying that
 * schema is then found or created and given a new entity whose I0 field holds the flag as text.
 * Each stage starts its own transaction, so no other transaction may be open on the document when
 * the constructor runs.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Linq;
using DB = Autodesk.Revit.DB;

namespace CurbRampCreator.Storage
{
    public class IsogypsumUpdateSlabStorageForUpdater
    {
        public const string GUIDISOGYPSUMUPDATERSENABLEFLAG = "ce066a12-bd32-4029-b8be-20c48943c1ba";
        public IsogypsumUpdateSlabStorageForUpdater(Document doc, bool flag)
        {
            // A null or invalid document leaves storage untouched.
            if (doc is null) return;
            if (!doc.IsValidObject) return;
            Autodesk.Revit.DB.ExtensibleStorage.Schema schema = Autodesk.Revit.DB.ExtensibleStorage.Schema.Lookup(new Guid(GUIDISOGYPSUMUPDATERSENABLEFLAG));
            if (schema is null)
            {
                using Transaction tx = new Transaction(doc);
                tx.Start("Create-Schema");
                DB.ExtensibleStorage.SchemaBuilder schemaBuilder = new Autodesk.Revit.DB.ExtensibleStorage.SchemaBuilder(new Guid(GUIDISOGYPSUMUPDATERSENABLEFLAG));
                schemaBuilder.SetReadAccessLevel(Autodesk.Revit.DB.ExtensibleStorage.AccessLevel.Public);
                // Declares ten string fields, I0 to I9, in a schema that anyone can read.
                for (int m = 0; m < 10; m++)
                {
                    schemaBuilder.AddSimpleField("I" + m.ToString(), typeof(string));
                }
                schemaBuilder.SetSchemaName("EnableUpdater");
                schema = schemaBuilder.Finish();
                tx.Commit();
            }
            // Any exception in this stage is discarded, so the flag may go unstored without the
            // caller being told.
            try
            {
                using Transaction tx = new(doc);
                tx.Start("Create-dataStorage");
                // Only the first DataStorage carrying this schema is used; any others are left as
                // they are.
                DataStorage dataStorage = new FilteredElementCollector(doc)
                    .OfClass(typeof(DataStorage))
                    .WherePasses(new Autodesk.Revit.DB.ExtensibleStorage.ExtensibleStorageFilter(new Guid(GUIDISOGYPSUMUPDATERSENABLEFLAG)))
                    .Cast<DataStorage>()
                    .FirstOrDefault();
                if (dataStorage is null)
                {
                    dataStorage = DataStorage.Create(doc);
                    doc.Regenerate();
                }
                Autodesk.Revit.DB.ExtensibleStorage.Entity entity2 = new Autodesk.Revit.DB.ExtensibleStorage.Entity(schema);
                // Looks up the first field, I0, of the I0 to I9 names added above.
                var _s2 = schema.GetField("I0");
                // bool.ToString writes "True" or "False", and SetEntity replaces any entity of
                // this schema already on the element.
                entity2.Set<string>(_s2, flag.ToString());
                dataStorage.SetEntity(entity2);

                doc.Regenerate();
                tx.Commit();
            }
            catch (Exception)
            {
            }
        }
    }
}
