/*
 * Stores and reads a single string flag, "DontAskAgain", in an extensible-storage entity attached
 * to a DataStorage element of the document. Which of three schemas is used is decided anew on each
 * access by checkBase. The schema is built if it is not yet registered, and a DataStorage carrying
 * it is created when none exists. Reads fall back to "Yes" when no value is stored.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using WalEditorAdvanced;

namespace WalEditorAdvanced.ParameterWork;

internal class DontAskParameter : IDontAskParameter
{
    /// <summary>
    /// The three schema generations, each with its own name and GUID; unknown values map to
    /// NewShemaDontAsk in both lookups.
    /// </summary>
    public enum ShemaVersion
    {
        OldShemaDontAsk,
        ExNewShemaDontAsk,
        NewShemaDontAsk
    }

    private readonly Document doc;

    private readonly bool isTransfer;

    private readonly string prop = "DontAskAgain";

    public DontAskParameter(Document doc, bool isTransfer)
    {
        this.doc = doc;
        this.isTransfer = isTransfer;
    }

    public static string schemName(ShemaVersion shemaVersion)
    {
        return shemaVersion switch
        {
            ShemaVersion.OldShemaDontAsk => "Project_Base_Information_DontAsk",
            ShemaVersion.ExNewShemaDontAsk => "WallCast2_Don't ask again",
            ShemaVersion.NewShemaDontAsk => "ОбщиеПараметры_DontAskParameter",
            _ => "ОбщиеПараметры_DontAskParameter"
        };
    }

    public static Guid schemaId(ShemaVersion shemaVersion)
    {
        return shemaVersion switch
        {
            ShemaVersion.OldShemaDontAsk => new Guid("90f9dfe9-accd-4b98-9ee6-daf7a29d39bf"),
            ShemaVersion.ExNewShemaDontAsk => new Guid("BBD0ACAC-5A58-4F30-A4B2-F22336DE66BA"),
            ShemaVersion.NewShemaDontAsk => new Guid("79504AF9-CBE1-469C-8679-3A347742EFEE"),
            _ => new Guid("79504AF9-CBE1-469C-8679-3A347742EFEE")
        };
    }

    public string Read()
    {
        return read(prop, "Yes");
    }

    public void Write(string yes)
    {
        write(prop, yes);
    }

    /// <summary>
    /// The entity on the found or created storage element is updated and written back inside a
    /// VTransaction built with isTransfer.
    /// </summary>
    private void write(string prop, string yesOrno)
    {
        var dataStorage = projectSchemaEnt;
        var entity = dataStorage.GetEntity(getsh()) ?? new Entity();
        entity.Set(prop, yesOrno);
        var transaction = new VTransaction(doc, "Wall Tracker - DontAskAgain", isTransfer);
        transaction.Start();
        dataStorage.SetEntity(entity);
        transaction.Commit();
    }

    /// <summary>
    /// A missing entity and an empty or null stored string both yield the supplied default.
    /// </summary>
    private string read(string prop, string noOryes)
    {
        var entity = projectSchemaEnt.GetEntity(getsh());
        if (entity == null)
        {
            return noOryes;
        }

        var text = entity.Get<string>(prop);
        return string.IsNullOrEmpty(text) ? noOryes : text;
    }

    /// <summary>
    /// Returns the first DataStorage whose entity for the current schema is valid. Otherwise it
    /// creates a new one holding an empty entity in its own transaction, so callers always get a
    /// storage element.
    /// </summary>
    private DataStorage projectSchemaEnt
    {
        get
        {
            foreach (var item in from z in new FilteredElementCollector(doc)
                         .OfClass(typeof(DataStorage)).OfType<DataStorage>()
                         .ToList()
                     let entity = ((Element)z).GetEntity(getsh())
                     where entity?.IsValid() ?? false
                     select z)
            {
                return item;
            }

            var transaction = new VTransaction(doc, "Wall Tracker - DontAskAgain", isTransfer);
            transaction.Start();
            var dataStorage = DataStorage.Create(doc);
            var entity2 = new Entity(getsh());
            ((Element)dataStorage).SetEntity(entity2);
            transaction.Commit();
            return dataStorage;
        }
    }

    /// <summary>
    /// The built schema has only the string field named by prop; once built, later Lookup calls
    /// find it, so checkBase keeps choosing the same version.
    /// </summary>
    private Schema getsh()
    {
        var shemaVersion = checkBase();
        var schema = Schema.Lookup(schemaId(shemaVersion));
        if (schema == null)
        {
            var schemaBuilder = new SchemaBuilder(schemaId(shemaVersion));
            schemaBuilder.SetSchemaName(schemName(shemaVersion));
            schemaBuilder.AddSimpleField(prop, typeof(string));
            schema = schemaBuilder.Finish();
        }

        return schema;
    }

    private bool CheckFirst()
    {
        if (Schema.Lookup(schemaId(ShemaVersion.OldShemaDontAsk)) == null)
        {
            return false;
        }

        return true;
    }

    private bool CheckNewOne()
    {
        if (Schema.Lookup(schemaId(ShemaVersion.NewShemaDontAsk)) == null)
        {
            return false;
        }

        return true;
    }

    private bool CheckExNewOne()
    {
        if (Schema.Lookup(schemaId(ShemaVersion.ExNewShemaDontAsk)) == null)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Already registered schemas win in the order New, ExNew, Old. With none registered, the host
    /// version decides: "2023" gives 2023 &lt; 2024 and selects the old schema, while 2024 or later
    /// selects the new one.
    /// </summary>
    private ShemaVersion checkBase()
    {
        if (CheckNewOne())
        {
            return ShemaVersion.NewShemaDontAsk;
        }

        if (CheckExNewOne())
        {
            return ShemaVersion.ExNewShemaDontAsk;
        }

        if (CheckFirst())
        {
            return ShemaVersion.OldShemaDontAsk;
        }

        // Convert.ToInt32 throws if VersionNumber is not a whole number.
        if (Convert.ToInt32(doc.Application.VersionNumber) < 2024)
        {
            return ShemaVersion.OldShemaDontAsk;
        }

        return ShemaVersion.NewShemaDontAsk;
    }
}
