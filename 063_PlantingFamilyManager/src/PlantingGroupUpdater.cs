/*
 * A Revit updater that refreshes stored planting groups after elements are modified. Execute turns
 * the modified ElementIds into unique id strings through a shared UpdateContext, then loads the
 * group list stored as JSON in the project. It keeps the groups that UpdateContext.IsAffected
 * accepts and calls UpdateGroup for each of their GUIDs. The context carries the document and the
 * id set between these steps, so its instance methods can serve as delegates. An empty input,
 * missing JSON or failed parse ends the call quietly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities;

internal sealed partial class PlantingGroupUpdater : IUpdater
{
    private static PlantingGroupUpdater instance;
    private readonly UpdaterId updaterId;

    private PlantingGroupUpdater (AddInId addInId)
    {
        // The id combines the add-in id with a GUID from the string table. new Guid throws if that
        // string is not a valid GUID.
        this.updaterId = new UpdaterId (addInId, new Guid (StringTable.GetString (521908504)));
    }

    public void Execute (UpdaterData data)
    {
        UpdateContext context = new UpdateContext ();
        // Returns before touching the document while updates are suspended.
        if (FeatureFlags.IsSuspended ()) {
            return;
        }
        
        context.document = data.GetDocument ();
        // Stops early on a null or empty modified set.
        ICollection<ElementId> modifiedIds = data.GetModifiedElementIds ();
        if (modifiedIds == null) {
            return;
        }
        
        if (!modifiedIds.Any ()) {
            return;
        }
        
        List<string> uniqueIds = modifiedIds.Select (new Func<ElementId, string> (context.GetUniqueId)).ToList ();
        if (!uniqueIds.Any ()) {
            return;
        }
        
        // SoftscapeUpdater2 reads the same key, so both updaters work on one stored group list.
        string storedJson = ProjectStore.StoredValue (context.document, StringTable.GetString (521926301));
        if (string.IsNullOrEmpty (storedJson)) {
            return;
        }
        
        List<JsonGroup> groups = null;
        // Malformed JSON is swallowed and leaves groups null, which the next check turns into a
        // silent return.
        try {
            groups = Newtonsoft.Json.JsonConvert.DeserializeObject<List<JsonGroup>> (storedJson);
        } catch (Exception) {
        }
        
        if (groups == null) {
            return;
        }
        
        // guidSet is assigned before the query below is materialized by ToList, so IsAffected, an
        // instance method of the same context, runs with the set already in place.
        context.guidSet = new HashSet<string> (uniqueIds);
        // The GUID selector delegate is built once, kept in SelectorCache, and reused on later
        // calls.
        List<string> groupGuids = groups
            .Where (new Func<JsonGroup, bool> (context.IsAffected))
            .Select (SelectorCache.cachedSelector ?? (SelectorCache.cachedSelector = new Func<JsonGroup, string> (SelectorCache.instance.SelectGuid)))
            .ToList ();
        if (!groupGuids.Any ()) {
            return;
        }
        
        // Each group update is isolated: an exception from one group is discarded, so the
        // remaining groups still update.
        foreach (string groupGuid in groupGuids) { 
            try {
                this.UpdateGroup (context.document, groupGuid);
            } catch (Exception) {
            }
        }
    }

    public String GetAdditionalInformation ()
    {
        global::System.String information = StringTable.GetString (521908552);
        return information;
    }

    public ChangePriority GetChangePriority ()
    {
        global::Autodesk.Revit.DB.ChangePriority priority = global::Autodesk.Revit.DB.ChangePriority.FloorsRoofsStructuralWalls;
        return priority;
    }

    public UpdaterId GetUpdaterId ()
    {
        global::Autodesk.Revit.DB.UpdaterId id = updaterId;
        return id;
    }

    public String GetUpdaterName ()
    {
        global::System.String name = StringTable.GetString (521908533);
        return name;
    }
    [global::System.Serializable]
    private sealed partial class SelectorCache {
        public static System.Func<JsonGroup, global::System.String> cachedSelector;
        public static readonly SelectorCache instance = new SelectorCache ();
    }
    private sealed partial class UpdateContext {
        public global::Autodesk.Revit.DB.Document document;
        public global::System.Collections.Generic.HashSet<global::System.String> guidSet;
        public System.Func<JsonType, bool> filter;
    }
}
