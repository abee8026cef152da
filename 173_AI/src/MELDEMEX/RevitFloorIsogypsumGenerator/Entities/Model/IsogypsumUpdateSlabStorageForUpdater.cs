/*
 * Decides whether the slab updater should be suspended. It looks for a DataStorage element
 * carrying the schema with the fixed GUID and compares that element's AppName field with the flag
 * constant. The constructor stores the document and resolves the schema. NeedsToBeSuspended then
 * reads the first matching storage and returns true only when AppName equals the flag.
 */
using System;
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;

using static AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums.RevitIsogypsumReferencePlaneName;

using ObsoleteStoragesManager.Attributes;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Model;

    /// <summary>
    /// Данные о названии GUID схем
    /// </summary>
    public class IsogypsumUpdateSlabStorageForUpdater
    {
// флаг, что апдейтер отключен
        public const string GUIDISOGYPSUMUPDATERSENABLEFLAG = "ce066a12-bd32-4029-b8be-20c48943c1ba";

        /// <summary>
        /// Stays null when the document is null or invalid, or the schema is not registered. The
        /// property setter can replace it later.
        /// </summary>
        Schema CurrentSchema = null;
    Document CurrentDoc = null;
    public IsogypsumUpdateSlabStorageForUpdater(Document doc)
    {
        CurrentDoc = doc;
        if (CurrentDoc is null) return;
        if(!CurrentDoc.IsValidObject) return;
        var tempSchema = Schema.Lookup(new Guid("5bd95bd2-1b34-49d2-9e6b-fdf43a54bc9e"));
        if (tempSchema is null) return;
        
        CurrentSchema = tempSchema;
    }
    /// <summary>
    /// Схема данных модели
    /// </summary>
    public Schema Schema 
    { 
        get => CurrentSchema; 
        set => CurrentSchema = value;
    }
    /// <summary>
    /// Документ Revit
    /// </summary>
    public Document Doc
    {
        get => CurrentDoc; 
        set => CurrentDoc = value;
    }

    
    public bool NeedsToBeSuspended()
    {
        bool result = false;
        try
        {
            // Uses the same GUID as the schema lookup in the constructor.
            var flowManagerList = new FilteredElementCollector(CurrentDoc)
                .OfClass(typeof(DataStorage))
                .WherePasses(new ExtensibleStorageFilter(new Guid("5bd95bd2-1b34-49d2-9e6b-fdf43a54bc9e")))
                .Cast<DataStorage>();

            // Only the first matching storage element is examined. If there is none, the result is
            // false.
            var flowManager = flowManagerList.FirstOrDefault();
            if (flowManager is null) return result;

            if (flowManager.GetEntity(Schema).Schema != null)
            {

                Entity entity = flowManager.GetEntity(Schema);

                // Reads the AppName field. Any exception in this block is swallowed by the catch,
                // and the method then returns false.
                Field field = Schema.GetField("AppName");

                string appName = entity.Get<string>(field);

                if (appName != string.Empty)
                {
                    if (appName == GUIDISOGYPSUMUPDATERSENABLEFLAG)
                    {
                        result = true;
                        return result;
                    }
                }
            }
        }
        catch (Exception)
        {
        }
        return result;

    }
}
