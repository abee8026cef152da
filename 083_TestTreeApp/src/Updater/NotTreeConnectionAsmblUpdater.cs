/*
 * Keeps a Revit parameter and tree comments in step with edited assemblies. The constructor
 * registers the updater and then gives it a trigger for any change to elements in the Assemblies
 * category. On each run, IUpdater.Execute picks out modified assembly instances that pass a chain
 * of name and storage tests and whose assembly-content parameter has no value, then calls
 * ParameterUtils.SetParameterValue on each one. When it found at least one, the private Execute
 * reads the tree ids stored on each modified assembly whose parameter has a value. It then writes
 * a comment onto each of those trees, chosen by a builder-family name stored on the tree.
 */
using AssemblyContentParameterSettings.Common;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Common;
using StorageUtils = TestTreeApp.Common.StorageUtils;
using TestTreeApp.Handlers;

#region Namespaces
using System;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Structure;
#endregion


namespace TestTreeApp.Updater
{
	/// <summary>
	/// Revit dynamic updater whose identity is the add-in id plus a fixed GUID, so every instance
	/// built for the same add-in shares one registry entry.
	/// </summary>
	public class NotTreeConnectionAsmblUpdater : IUpdater
	{
        /// <summary>
        /// Set once in the constructor; every registry call and IUpdater.GetUpdaterId read it, so
        /// it must be assigned before registration runs.
        /// </summary>
        private UpdaterId m_updaterId;

        public NotTreeConnectionAsmblUpdater(AddInId addInId)
        {
            // The order matters: the id must exist before CheckUpdaterRegistering uses it, and
            // AbortIfAssmblies only adds its trigger once the updater is registered.
            SetUpdaterId(new UpdaterId(addInId, new Guid(i.em(1474267582))));
            CheckUpdaterRegistering();
            AbortIfAssmblies();
        }

        private UpdaterId GetUpdaterId()
        {
            return m_updaterId;
        }

        private void SetUpdaterId(UpdaterId id)
        {
            m_updaterId = id;
        }

        /// <summary>
        /// Removes any earlier registration under the same id before registering this instance,
        /// because RegisterUpdater rejects an id that is already registered; the true argument
        /// registers it as optional.
        /// </summary>
        private void CheckUpdaterRegistering()
        {
            if (UpdaterRegistry.IsUpdaterRegistered(GetUpdaterId()))
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterId());
                UpdaterRegistry.UnregisterUpdater(GetUpdaterId());
            }
            UpdaterRegistry.RegisterUpdater(this, true);
        }

        /// <summary>
        /// Replaces all triggers with a single one: any change type on elements in the Assemblies
        /// category.
        /// </summary>
        private void AbortIfAssmblies()
        {
            if (GetUpdaterId() != null && UpdaterRegistry.IsUpdaterRegistered(GetUpdaterId()))
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterId());
                UpdaterRegistry.AddTrigger(GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Assemblies), Element.GetChangeTypeAny());
            }
        }

        /// <summary>
        /// Returns at once while a sync is tracked or line scatter is active, so edits made by
        /// those operations are not reprocessed here.
        /// </summary>
        void IUpdater.Execute(UpdaterData data)
        {
            if (SyncStateTracker.IsSynchronizing())
            {
                return;
            }
            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active)
            {
                return;
            }
            Document doc = data.GetDocument();
            // The schema is null when the line-scatter assembly storage is absent, and that null
            // picks the else branch below with its looser filters.
            Schema scheme_asmbl = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
            Guid g_asmbl_parameter = ParameterUtils.GetAsmblContParameterGUID();
            // Only modified ids are read; added and deleted ids from the trigger are ignored.
            ICollection<ElementId> modified_ids = data.GetModifiedElementIds();
            List<AssemblyInstance> parent_asmbls = new List<AssemblyInstance>();
            if (scheme_asmbl != null)
            {
                Field field_aprnt_asmbl = scheme_asmbl.GetField(i.em(1474272769));
                // An assembly passes only if its runtime type name and category match, it carries
                // a valid entity of the line-scatter schema, its assembly type name matches, its
                // assembly-content parameter has no value and its ASSEMBLY_NAME equals the first
                // fixed name.
                var assmbl_new_line = (from Element el in (from ElementId el in modified_ids select doc.GetElement(el))
                                       where el.GetType().Name == i.em(1473816257)
                                       where el.Category.Id == new ElementId(BuiltInCategory.OST_Assemblies)
                                       where el.GetEntity(scheme_asmbl).IsValid()
                                       where (el as AssemblyInstance).AssemblyTypeName == i.em(1473817071)
                                       where ((el as AssemblyInstance).get_Parameter(g_asmbl_parameter).HasValue == false)
                                       where el.get_Parameter(BuiltInParameter.ASSEMBLY_NAME).AsString() == i.em(1474263899)
                                       select el as AssemblyInstance).ToList();
                // Same filter as above, except that ASSEMBLY_NAME must equal a second fixed name;
                // the two result lists are merged into parent_asmbls.
                var assmbl_modified_line = (from Element el in (from ElementId el in modified_ids select doc.GetElement(el))
                                            where el.GetType().Name == i.em(1473816257)
                                            where el.Category.Id == new ElementId(BuiltInCategory.OST_Assemblies)
                                            where el.GetEntity(scheme_asmbl).IsValid()
                                            where (el as AssemblyInstance).AssemblyTypeName == i.em(1473817071)
                                            where ((el as AssemblyInstance).get_Parameter(g_asmbl_parameter).HasValue == false)
                                            where el.get_Parameter(BuiltInParameter.ASSEMBLY_NAME).AsString() == i.em(1473964892)
                                            select el as AssemblyInstance).ToList();
                if (assmbl_new_line != null)
                {
                    if (assmbl_new_line.Any())
                    {
                        parent_asmbls.AddRange(assmbl_new_line);
                    }
                }

                if (assmbl_modified_line != null)
                {
                    if (assmbl_modified_line.Any())
                    {
                        parent_asmbls.AddRange(assmbl_modified_line);
                    }
                }
            }

            else
            {
                // Without the schema there is no entity test. Elements whose type id is invalid
                // are dropped first, and only the first assembly name is accepted.
                parent_asmbls = (from Element el in (from ElementId el in modified_ids
                                                     where !doc.GetElement(el).GetTypeId().Equals(ElementId.InvalidElementId)
                                                     select doc.GetElement(el)) where el.GetType().Name == i.em(1473816257) where el.Category.Id == new ElementId(BuiltInCategory.OST_Assemblies) where (el as AssemblyInstance).AssemblyTypeName == i.em(1473817071) where el.get_Parameter(BuiltInParameter.ASSEMBLY_NAME).AsString() == i.em(1474263899) where ((el as AssemblyInstance).get_Parameter(g_asmbl_parameter).HasValue == false) select el as AssemblyInstance).ToList();
            }

            if (parent_asmbls != null)
            {
                if (parent_asmbls.Any())
                {
                    // If SetParameterValue gives the parameter a value, the HasValue == false
                    // filters above skip this assembly on later runs, while the private Execute's
                    // HasValue filter then accepts it.
                    foreach (AssemblyInstance asmbl in parent_asmbls)
                    {
                        ParameterUtils.SetParameterValue(doc, asmbl.Id, true);
                    }
                    // Receives every modified id, not only parent_asmbls, so it can also act on
                    // other modified elements whose parameter already has a value; it runs only
                    // when at least one parent was found.
                    Execute(doc, modified_ids);
                }
            }
        }

		/// <summary>
		/// Does nothing unless both the assembly storage schema and the tree storage schema exist
		/// in the document.
		/// </summary>
		private void Execute(Document doc, ICollection<ElementId> modified_ids)
        {
            Schema dStor = StorageUtils.GetStorageIfExist(doc, false, StorageMode.PlantingRegionAssemblyRead);
            Guid g_asmbl_parameter = ParameterUtils.GetAsmblContParameterGUID();
            Schema scheme_trs = StorageUtils.GetStorageIfExist(doc, false, StorageMode.PlantingRegionRead);
            if (dStor != null && scheme_trs != null)
            {
                // Keeps modified elements whose assembly-content parameter has a value, including
                // the assemblies just marked by IUpdater.Execute.
                var asmbl_mdfd = (from Element el in (from ElementId el in modified_ids select doc.GetElement(el))
                                  where el.get_Parameter(g_asmbl_parameter).HasValue
                                  select el as AssemblyInstance).ToList();
                

                if (asmbl_mdfd.Any())
                {
                    // This field holds a map keyed by tree element id; only its keys are used, and
                    // the string values are ignored.
                    Field field_tr = dStor.GetField(i.em(1474267499));
                    List<ElementId> last_tree_ids;
                    foreach (AssemblyInstance asmbl in asmbl_mdfd)
                    {
                        Entity Storageasmbl = asmbl.GetEntity(dStor);
                        // Reset for each assembly so an assembly with no stored map does not reuse
                        // the previous assembly's tree ids.
                        last_tree_ids = null;
                        IDictionary<ElementId, string> dic_tr = Storageasmbl.Get<IDictionary<ElementId, string>>(field_tr);
                        if (dic_tr != null)
                        {
                            if (dic_tr.Any())
                            {
                                last_tree_ids = dic_tr.Keys.ToList();
                            }
                        }
                        if (last_tree_ids != null)
                        {
                            if (last_tree_ids.Any())
                            {
                                foreach (ElementId eli in last_tree_ids)
                                {
                                    // A stored id may no longer resolve to an element. A
                                    // deleted tree makes el null and is skipped.
                                    Element el = doc.GetElement(eli);
                                    if (el == null)
                                    {
                                        continue;
                                    }
                                    // Looked up once per tree although it gives the same field
                                    // each time; when it is null, no tree is changed.
                                    Field field_family_builder = scheme_trs.GetField(i.em(1474267507));

                                    // No need to check if it's tree family. If an element is id of the PR - than it's a tree.
                                    // Thus just check if it's session was made with new College family.
                                    if (field_family_builder != null)
                                    {
                                        // Trees without an entity of the tree schema are skipped,
                                        // so only trees built through the storage layer get
                                        // comments.
                                        if (el.GetEntity(scheme_trs).Schema != null)
                                        {
                                            Entity en = el.GetEntity(scheme_trs);
                                            string tree_builder_family_name = string.Empty;
                                            if (en != null)
                                            {
                                                tree_builder_family_name = en.Get<string>(field_family_builder);
                                                if (tree_builder_family_name != null)
                                                {
                                                    if (tree_builder_family_name != string.Empty)
                                                    {
                                                        // The first builder name copies the assembly's Name
                                                        // into the tree's instance Comments parameter.
                                                        if (tree_builder_family_name == i.em(1474267463))
                                                        {
                                                            Parameter parM = el.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                            if (parM != null)
                                                            {
                                                                parM.Set(asmbl.Name);
                                                            }
                                                        }

                                                        else if (tree_builder_family_name == i.em(1474267435))
                                                        {
                                                            Parameter parM_compmarksymb = el.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
                                                            if (parM_compmarksymb != null)
                                                            {
                                                                if (asmbl.get_Parameter(g_asmbl_parameter) != null)
                                                                {
                                                                    if (asmbl.get_Parameter(g_asmbl_parameter).HasValue)
                                                                    {
                                                                        if (asmbl.get_Parameter(g_asmbl_parameter).AsString() != null)
                                                                        {
                                                                            if (asmbl.get_Parameter(g_asmbl_parameter).AsString() != string.Empty)
                                                                            {
                                                                                string asmbl_filter_name = asmbl.get_Parameter(g_asmbl_parameter).AsString();
                                                                                parM_compmarksymb.Set(asmbl_filter_name);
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
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        string IUpdater.GetAdditionalInformation()
        {
            return i.em(1474267883);
        }
        ChangePriority IUpdater.GetChangePriority()
        {
            // Connections priority places this updater among connection-type changes in Revit's
            // updater ordering.
            return ChangePriority.Connections;
        }
        UpdaterId IUpdater.GetUpdaterId()
        {
            // Hands Revit the id set in the constructor, which matches the one used for
            // registration and triggers.
            UpdaterId m_updaterId = GetUpdaterId();
            return m_updaterId;
        }
        string IUpdater.GetUpdaterName()
        {
            return i.em(1474267402);
        }
    }
}
