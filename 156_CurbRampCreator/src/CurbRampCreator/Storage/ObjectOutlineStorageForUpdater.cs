using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace CurbRampCreator.Storage
{
    /// <summary>
    /// The project's switch for the object outline updaters: false while the ramp reshapes a host,
    /// true again afterwards, in the same schema the other tools read it from.
    /// </summary>
    public class ObjectOutlineStorageForUpdater
    {
        public const string GUIDOBJECTOUTLINEUPDATERSENABLEFLAG = "FB2BF7B2-2C26-46d4-97C2-D3B1EB295EF0";

        public ObjectOutlineStorageForUpdater(Document doc, bool flag)
        {
            if (doc == null) return;
            if (!doc.IsValidObject) return;
            Schema schema = Schema.Lookup(new Guid(GUIDOBJECTOUTLINEUPDATERSENABLEFLAG));
            try
            {
                using (Transaction trans = new Transaction(doc))
                {
                    trans.Start("Object outline updaters enable flag");
                    if (schema == null)
                    {
                        SchemaBuilder schemaBuilder = new SchemaBuilder(new Guid(GUIDOBJECTOUTLINEUPDATERSENABLEFLAG));
                        schemaBuilder.SetReadAccessLevel(AccessLevel.Public);
                        for (int i = 0; i < 10; i++)
                        {
                            schemaBuilder.AddSimpleField("Field_" + i, typeof(string));
                        }
                        schemaBuilder.SetSchemaName("ObjectOutlineUpdatersEnableFlag");
                        schema = schemaBuilder.Finish();
                    }
                    DataStorage dataStorage = new FilteredElementCollector(doc)
                        .OfClass(typeof(DataStorage))
                        .WherePasses(new ExtensibleStorageFilter(new Guid(GUIDOBJECTOUTLINEUPDATERSENABLEFLAG)))
                        .Cast<DataStorage>()
                        .FirstOrDefault() ?? DataStorage.Create(doc);
                    Entity entity = new Entity(schema);
                    entity.Set(schema.GetField("Field_0"), flag.ToString());
                    dataStorage.SetEntity(entity);
                    trans.Commit();
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
