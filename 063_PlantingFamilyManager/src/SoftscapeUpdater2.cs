/*
 * A Revit updater that keeps the stored planting group JSON consistent with the model. Execute
 * ignores which elements changed and rescans every stored group. It drops groups whose floor no
 * longer exists or that end up with no resolvable types, and trims missing types from the rest.
 * For dropped groups it clears floor parameters and gathers schedule and group element ids. Only
 * if something changed does it delete those, or else call PostFailure on one of two failure
 * classes. It then saves the remaining groups and queues a rebuild of trimmed groups through an
 * external event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Newtonsoft.Json;
using PlantingFamilyManager.Main;
using PlantingFamilyManager.Handlers;

internal sealed partial class SoftscapeUpdater2:IUpdater
{
    private static SoftscapeUpdater2 instance;
    private readonly UpdaterId updaterId;

    private SoftscapeUpdater2(AddInId addInId)
    {
        this.updaterId=new UpdaterId(addInId,new Guid(StringTable.GetString(521909951)));
    }

    public void Execute(UpdaterData data)
    {
        if(FeatureFlags.IsSuspended())
        {
            return;
        }

        Document document=data.GetDocument();
        // Same project-stored key as PlantingGroupUpdater; no stored JSON means nothing to check.
        var storedJson=ProjectStore.StoredValue(document,StringTable.GetString(521926301));
        if(string.IsNullOrEmpty(storedJson))
        {
            return;
        }

        List<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup> groups;
        // A parse failure aborts the whole pass and leaves the stored data untouched.
        try
        {
            groups=Newtonsoft.Json.JsonConvert.DeserializeObject<List<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup>>(storedJson);
        }
        catch
        {
            return;
        }

        if(groups==null || !groups.Any())
        {
            return;
        }

        // changed decides whether anything is written back. groupRemoved picks which failure class
        // is posted when no elements are deleted. rebuildGuids lists groups that lost some, but
        // not all, of their types.
        bool changed=false;
        bool groupRemoved=false;
        List<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup> remainingGroups=new List<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup>();
        List<ElementId> groupElementIds=new List<ElementId>();
        List<ElementId> scheduleIds=new List<ElementId>();
        List<string> rebuildGuids=new List<string>();
        foreach (var group in groups)
        {
            var snapshot=JsonConvert.SerializeObject(group);
            bool removeGroup=false;
            Element floor=null;
            // A group without a FloorId skips the floor check. A FloorId that no longer resolves
            // marks the group for removal and leaves floor null.
            if(!string.IsNullOrEmpty(group.FloorId))
            {
                floor=document.GetElement(group.FloorId);
                if(floor==null)
                {
                    removeGroup=true;
                    groupRemoved=true;
                }
            }
            if(!removeGroup)
            {
                // A null Types list is treated as empty, which leads to the group's removal below.
                if(group.Types==null)
                {
                    group.Types=new List<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonType>();
                }
                List<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonType> validTypes=new List<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonType> { };
                bool typesMissing=false;
                foreach(var type in group.Types)
                {
                    // A type survives only if it has a TypeId that still resolves to an element.
                    if(!string.IsNullOrEmpty(type.TypeId) && document.GetElement(type.TypeId)!=null)
                    {
                        validTypes.Add(type);
                    }
                    else
                    {
                        typesMissing=true;
                    }
                }
                // Example: types t1 (present) and t2 (deleted) leave [t1], so the group is
                // normalized and queued for rebuild. If both were deleted, the list is empty and
                // the group is removed instead, with no rebuild.
                if(typesMissing)
                {
                    changed=true;
                    group.Types=validTypes;
                    if(group.Types.Count>0)
                    {
                        this.NormalizeTypes(group.Types);
                        rebuildGuids.Add(group.GuidValue);
                    }
                }
                // Also catches groups stored with no types at all, even when nothing was trimmed.
                if(group.Types.Count==0)
                {
                    removeGroup=true;
                    groupRemoved=true;
                }
            }
            if(removeGroup)
            {
                changed=true;
                // Floor parameters are cleared only when the floor still exists, that is, when the
                // group was dropped for lack of types.
                if(floor!=null)
                {
                    SoftscapeParametersBL.ClearTypeParametersValues(floor);
                }
                if(!string.IsNullOrEmpty(group.ScheduleId))
                {
                    // Schedules are collected by id and deleted together after the loop.
                    Element schedule=document.GetElement(group.ScheduleId);
                    if(schedule!=null)
                    {
                        scheduleIds.Add(schedule.Id);
                    }
                }
                // Element ids tied to each removed group's GUID are gathered into one list for a
                // single batch removal.
                var elementIds=ElementGroupQuery.GetGroupElementIds(document,group.GuidValue);
                if(elementIds.Any())
                {
                    groupElementIds.AddRange(elementIds);
                }
            }
            else
            {
                remainingGroups.Add(group);
            }
        }
        // Nothing is deleted, posted or saved unless some group was trimmed or removed.
        if(changed)
        {
            if(scheduleIds.Any())
            {
                // A failed schedule deletion is ignored, so the JSON is still saved.
                try
                {
                    document.Delete(scheduleIds);
                }
                catch {}
            }
            // If the removed groups had elements, they go in one batch. Otherwise
            // FailureDefinitions is posted when a group was dropped, and FailureRegistry when
            // types were only trimmed.
            if(groupElementIds.Any())
            {
                ElementBatch.Remove (document, groupElementIds);
            }
            else if(groupRemoved)
            {
                FailureDefinitions.PostFailure(document);
            }
            else
            {
                FailureRegistry.PostFailure (document);
            }
            // Overwrites the stored list with the remaining groups only, trimmed types included,
            // as indented JSON.
            var updatedJson=JsonConvert.SerializeObject(remainingGroups, Newtonsoft.Json.Formatting.Indented);
            ProjectStore.StoredValue(document,StringTable.GetString(521926301),updatedJson);
            if(rebuildGuids.Any())
            {
                // Groups are updated in place first. The rebuild is then handed to an external
                // event, which Revit runs later, outside this updater call, with the GUIDs joined
                // into one string by a table separator.
                this.UpdateGroups(document,rebuildGuids);
                SoftscapeRebuilderExternalEvent rebuilder=new global::PlantingFamilyManager.Handlers.SoftscapeRebuilderExternalEvent();
                ExternalEvent externalEvent=ExternalEvent.Create(rebuilder);
                rebuilder.Request.Make(string.Join(StringTable.GetString(521920414),rebuildGuids));
                externalEvent.Raise();
            }
        }
    }

    public string GetAdditionalInformation()
    {
        var information=StringTable.GetString(521908552);
        return information;
    }

    public ChangePriority GetChangePriority()
    {
        // Same change priority as PlantingGroupUpdater.
        var priority=ChangePriority.FloorsRoofsStructuralWalls;
        return priority;
    }

    public UpdaterId GetUpdaterId()
    {
        UpdaterId id=updaterId;
        return id;
    }

    public string GetUpdaterName()
    {
        var name=StringTable.GetString(521908547);
        return name;
    }
    [Serializable]
    private sealed class OrderingCache
    {
        /// <summary>
        /// Delegate slots typed to pair a JsonType with an int and to read that int back as a key.
        /// </summary>
        public static Func<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonType, Pair<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonType, int>> pairSelector;
        public static Func<Pair<global::PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonType, int>, int> pairKeySelector;
        public static readonly OrderingCache instance = new OrderingCache();
    }

    /// <summary>
    /// Holds two string keys together with a JsonGroup.
    /// </summary>
    private sealed class GroupState
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string firstKey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string secondKey;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup group;
    }
}
