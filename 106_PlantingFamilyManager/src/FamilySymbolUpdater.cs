/*
 * Runs a Revit dynamic model updater for planting family types. Register creates the single
 * instance, registers it and triggers it on FamilySymbol elements in the Planting category, and
 * Unregister reverses that. On each trigger, Execute skips everything during a central sync.
 * Otherwise it matches the modified ids against a JSON group list stored in the document and calls
 * SetParameterValue for each affected group.
 */
namespace PlantingFamilyManager; // the tool's own global classes: other parts hold global classes of the same names
using System;
using System.Collections.Generic;

internal sealed partial class FamilySymbolUpdater : Autodesk.Revit.DB.IUpdater
{
    private static FamilySymbolUpdater instance;
    private readonly Autodesk.Revit.DB.UpdaterId updaterId;

    private FamilySymbolUpdater(Autodesk.Revit.DB.AddInId a)
    {
        // If the looked-up text is not a valid Guid this throws out of Register's try before
        // instance is assigned, so instance stays null.
        updaterId = new Autodesk.Revit.DB.UpdaterId(a, new System.Guid(StringLookup.ke(726344202)));
    }

    /// <summary>
    /// Repeat calls do nothing while an instance exists; exceptions from any step inside are
    /// swallowed, so a failed registration gives the caller no signal.
    /// </summary>
    internal static void Register(Autodesk.Revit.DB.AddInId a)
    {
        bool flag = FamilySymbolUpdater.instance != null;
        if (!flag)
        {
            try
            {
                FailureReporter2.DefineFailure();
                FailureReporter.DefineFailure();
                FailureReporter3.RegisterFailureDefinition();
                FamilySymbolUpdater.instance = new FamilySymbolUpdater(a);
                // True makes the updater optional, so Revit does not demand it when opening
                // documents it has touched.
                Autodesk.Revit.DB.UpdaterRegistry.RegisterUpdater(FamilySymbolUpdater.instance, true);
                // Both filters must match, so family instances and types of other categories never
                // trigger Execute.
                Autodesk.Revit.DB.LogicalAndFilter logicalAndFilter = new Autodesk.Revit.DB.LogicalAndFilter(new Autodesk.Revit.DB.ElementClassFilter(typeof(Autodesk.Revit.DB.FamilySymbol)), new Autodesk.Revit.DB.ElementCategoryFilter(Autodesk.Revit.DB.BuiltInCategory.OST_Planting));
                // Any change kind fires the trigger, but Execute reads only GetModifiedElementIds,
                // so added or deleted types lead to no updates.
                Autodesk.Revit.DB.UpdaterRegistry.AddTrigger(FamilySymbolUpdater.instance.GetUpdaterId(), logicalAndFilter, Autodesk.Revit.DB.Element.GetChangeTypeAny());
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Clears instance only after a successful unregister, so after a failure instance stays set
    /// and Register will not run again.
    /// </summary>
    internal static void Unregister()
    {
        bool flag = FamilySymbolUpdater.instance == null;
        if (!flag)
        {
            try
            {
                Autodesk.Revit.DB.UpdaterRegistry.UnregisterUpdater(FamilySymbolUpdater.instance.GetUpdaterId());
                FamilySymbolUpdater.instance = null;
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Called by Revit inside the triggering transaction; stops early during a sync, on no modified
    /// ids, on absent stored JSON or on JSON that fails to parse.
    /// </summary>
    public void Execute(Autodesk.Revit.DB.UpdaterData a)
    {
        FamilySymbolUpdater.UpdateContext context = new FamilySymbolUpdater.UpdateContext();
        bool flag = CentralSyncState.GetSynchronizing();
        if (!flag)
        {
            context.Document = a.GetDocument();
            System.Collections.Generic.ICollection<Autodesk.Revit.DB.ElementId> modifiedElementIds = a.GetModifiedElementIds();
            bool flag2 = modifiedElementIds == null;
            if (!flag2)
            {
                bool flag3 = !System.Linq.Enumerable.Any<Autodesk.Revit.DB.ElementId>(modifiedElementIds);
                if (!flag3)
                {
                    // Each modified id is mapped by the context's GetName; the list may hold
                    // duplicates, which the HashSet below collapses.
                    System.Collections.Generic.List<string> list = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Select<Autodesk.Revit.DB.ElementId, string>(modifiedElementIds, new Func<Autodesk.Revit.DB.ElementId, string>(context.GetName)));
                    bool flag4 = !CollectionHelper.nm<string>(list);
                    if (!flag4)
                    {
                        // The group list lives as a JSON string in the document's storage under a
                        // key from StringLookup.
                        string text = DocumentStorageHelper.ReadString(context.Document, StringLookup.ke(726361475));
                        bool flag5 = string.IsNullOrEmpty(text);
                        if (!flag5)
                        {
                            System.Collections.Generic.List<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup> list2 = null;
                            try
                            {
                                // A parse error is swallowed and leaves list2 null, which the next
                                // check turns into a silent return.
                                list2 = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup>>(text);
                            }
                            catch (Exception)
                            {
                            }
                            bool flag6 = list2 == null;
                            if (!flag6)
                            {
                                // Set before the Where runs, since IsAffected is called on this
                                // same context object.
                                context.ChangedNames = new System.Collections.Generic.HashSet<string>(list);
                                // The group-to-string selector is created on first use and cached
                                // in SelectorCache, so later runs reuse one delegate.
                                List<string> list3 = System.Linq.Enumerable.ToList<string>(System.Linq.Enumerable.Select<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup, string>(System.Linq.Enumerable.Where<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup>(list2, new Func<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup, bool>(context.IsAffected)), FamilySymbolUpdater.SelectorCache.GroupNameSelector ?? (FamilySymbolUpdater.SelectorCache.GroupNameSelector = new Func<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup, string>(FamilySymbolUpdater.SelectorCache.Instance.SelectGroupName))));
                                bool flag7 = !CollectionHelper.nm<string>(list3);
                                if (!flag7)
                                {
                                    foreach (string text2 in list3)
                                    {
                                        // Each group is tried on its own: an exception for one is
                                        // swallowed and the rest still get updated.
                                        try
                                        {
                                            this.UpdateParameter(context.Document, text2);
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    private void UpdateParameter(Autodesk.Revit.DB.Document a, string e)
    {
        PlantMixParameterSettings.Common.ParameterUtils.SetParameterValue(a, e, true);
    }

    public string GetAdditionalInformation()
    {
        return StringLookup.ke(726344250);
    }

    public Autodesk.Revit.DB.ChangePriority GetChangePriority()
    {
        Autodesk.Revit.DB.ChangePriority result = Autodesk.Revit.DB.ChangePriority.FloorsRoofsStructuralWalls;
        return result;
    }

    public Autodesk.Revit.DB.UpdaterId GetUpdaterId()
    {
        Autodesk.Revit.DB.UpdaterId result = this.updaterId;
        return result;
    }

    public string GetUpdaterName()
    {
        return StringLookup.ke(726344287);
    }

    [Serializable]
    private sealed partial class SelectorCache
    {
        public static readonly FamilySymbolUpdater.SelectorCache Instance = new FamilySymbolUpdater.SelectorCache();

        public static Func<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonGroup, string> GroupNameSelector;
    }

    private sealed partial class UpdateContext
    {
        /// <summary>
        /// Filled per Execute call, Document first and ChangedNames just before filtering.
        /// </summary>
        public Autodesk.Revit.DB.Document Document;

        public HashSet<string> ChangedNames;

        public Func<PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities.JsonEntities.JsonType, bool> TypeFilter;
    }
}
