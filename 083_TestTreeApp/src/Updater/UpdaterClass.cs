/*
 * Keeps Revit planting instances, detail lines and assemblies that carry this add-in's extensible
 * storage in step with each other. The constructor registers the updater under a fixed id and then
 * attaches its triggers, so registration must come first. When a triggering change commits,
 * Execute checks three gates. If they pass, it reruns the planting and spline update routines on
 * the modified elements and collects the ids of the assemblies linked to them. It then rewrites
 * those assemblies' stored data and reports their names in a dialog.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Common;
using Autodesk.Revit.DB.ExtensibleStorage;
using TestTreeApp.Handlers;
using Autodesk.Revit.UI;

namespace TestTreeApp.Updater
{
    public class UpdaterClass : IUpdater
    {
        private UpdaterId m_updaterId;

        public UpdaterClass(AddInId addInId)
        {
            // The hard-coded GUID gives the same updater id in every session, so a registration
            // left from an earlier load can be found and replaced.
            m_updaterId = new UpdaterId(addInId, new Guid("2a17e1db-2cb0-467b-aac2-0256514a9345"));
            RegisterUpdater();
            AddTriggers();
        }

        private void RegisterUpdater()
        {
            // Revit refuses to register an id that is already registered, so any existing
            // registration and its triggers are removed first.
            if (UpdaterRegistry.IsUpdaterRegistered(m_updaterId))
            {
                UpdaterRegistry.RemoveAllTriggers(m_updaterId);
                UpdaterRegistry.UnregisterUpdater(m_updaterId);
            }
            // Passing true registers the updater as optional, so a document can still open when
            // the add-in is not loaded.
            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void AddTriggers()
        {
            // Triggers are attached only if registration succeeded.
            if (m_updaterId != null && UpdaterRegistry.IsUpdaterRegistered(m_updaterId))
            {
                // Clearing triggers first stops repeated calls from stacking duplicate triggers on
                // the same id.
                UpdaterRegistry.RemoveAllTriggers(m_updaterId);

                // Added a trigger to customize on geometry change
                var planterFilter = new LogicalAndFilter(new List<ElementFilter>
                {
                new ElementCategoryFilter(BuiltInCategory.OST_Planting),
                new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewPlant)))
                });

                // Plantings fire only on geometry changes, while the line and assembly filters
                // below fire on any change.
                UpdaterRegistry.AddTrigger(m_updaterId, planterFilter, Element.GetChangeTypeGeometry());

                var detailFilter = new LogicalAndFilter(new List<ElementFilter>
                {
                new ElementCategoryFilter(BuiltInCategory.OST_Lines),
                new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewSpline)))
                });

                UpdaterRegistry.AddTrigger(m_updaterId, detailFilter, Element.GetChangeTypeAny());

                var asmblFilter = new LogicalAndFilter(new List<ElementFilter>
                {
                new ElementCategoryFilter(BuiltInCategory.OST_Assemblies),
                new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.LineScatterAsmbl)))
                });

                UpdaterRegistry.AddTrigger(m_updaterId, asmblFilter, Element.GetChangeTypeAny());
            }
        }

        void IUpdater.Execute(UpdaterData data)
        {
            // Execute does nothing while updates are suspended, while line scatter is active, or
            // unless element updating is set to Working.
            if (UpdaterState.IsSuspended()) { return; }

            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active) { return; }

            if (ApplicationSettings.UpdateElements == Handlers.UpdateElements.Working)
            {
                Document doc = data.GetDocument();
                // Only modified elements are examined; added and deleted ids are ignored.
                ICollection<ElementId> modifiedElementIds = data.GetModifiedElementIds();
                var modifiedElemNames = new List<string>();

                // A null schema means no element in this document stores plant data, so the
                // planting pass is skipped.
                Schema plantSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);

                if (plantSchema != null)
                {
                    Field ReferenceCrvIdField = plantSchema.GetField("ReferenceCrvId");
                    // Keeps only exact FamilyInstance objects, not subclasses, that store plant
                    // data and whose stored ReferenceCrvId still resolves to an element. The query
                    // is deferred, so Any, the loop and the name projection each evaluate it
                    // again.
                    var gettingElems = modifiedElementIds.Select(doc.GetElement)
                    .Where(a => a != null)
                    .Where(a => a.GetType() == typeof(FamilyInstance))
                    .Where(a => StorageUtils.IsElementStored(a, StorageMode.NewPlant))
                    .Where(a => doc.GetElement(a.GetEntity(plantSchema).Get<ElementId>(ReferenceCrvIdField)) != null);


                    if (gettingElems != null && gettingElems.Any())
                    {
                        foreach (Element newFamInst in gettingElems)
                        {
                            UpdateElements.UpdatePlanting(doc, newFamInst, null);
                        }
                        try
                        {
                            // Planting names are mapped to assembly ids. Any exception is
                            // discarded, so a failed lookup adds nothing and processing continues.
                            modifiedElemNames.AddRange(StorageUtils.GetAssemblyIds(doc, gettingElems.Select(a => a.Name).ToList(), StorageMode.NewPlant));
                        }
                        catch (Exception)
                        {
                        }
                    }
                }

                Schema planterSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);

                if (planterSchema != null)
                {
                    Field CorrespondingElementIdField = planterSchema.GetField("CorrespondingElementId");
                    // The CurveElement type test also drops ids whose element is null. An element
                    // passes only if its stored CorrespondingElementId still resolves.
                    var gettingElems = modifiedElementIds.Select(doc.GetElement)
                                                         .Where(a => a is CurveElement)
                                                         .Where(a => StorageUtils.IsElementStored(a, StorageMode.NewSpline))
                                                         .Where(a => doc.GetElement(a.GetEntity(planterSchema).Get<ElementId>(CorrespondingElementIdField)) != null);
                    if (gettingElems != null)
                    {
                        if (gettingElems.Any())
                        {
                            foreach (var elem in gettingElems)
                            {
                                UpdateElements.UpdateSpline(doc, elem as CurveElement);
                            }

                            try
                            {
                                // As above, errors while mapping spline names to assembly ids are
                                // swallowed.
                                modifiedElemNames.AddRange(StorageUtils.GetAssemblyIds(doc, gettingElems.Select(a => a.Name).ToList(), StorageMode.NewSpline));
                            }
                            catch (Exception)
                            {
                            }
                        }
                    }
                }

                if (modifiedElemNames != null && modifiedElemNames.Any())
                {
                    // Distinct ensures that each assembly is rewritten and listed once. The
                    // strings are resolved through Document.GetElement's string overload, which
                    // looks elements up by unique id.
                    List<Element> updateAsmb = modifiedElemNames.Distinct().Select(doc.GetElement).ToList();
                    Schema asmblSchema = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);

                    // Without the assembly schema, neither the storage rewrite nor the dialog
                    // happens.
                    if (asmblSchema != null)
                    {
                        foreach (var asmb in updateAsmb)
                        {
                            StorageUtils.StorageShapes(doc, asmblSchema, asmb, "AssemblyTypeName", true);
                        }

                        string captionMsg = LanguageManager.Translate("Modified Element(s) : ");
                        // The message lists one assembly name per line after a translated heading.
                        string message = LanguageManager.Translate("The following elements have been modified") + ":"
                                               + Environment.NewLine + Environment.NewLine
                                               + string.Join(Environment.NewLine, updateAsmb.Select(a => a.Name).ToList());

                        TaskDialog.Show(captionMsg, message);
                    }
                }
            }
        }

        string IUpdater.GetAdditionalInformation()
        {
            return "This updater listens for changes to the Planting and updates related Detail Lines.";
        }

        ChangePriority IUpdater.GetChangePriority()
        {
            // ExtensibleStorage priority places this updater in Revit's group for updaters that
            // change extensible storage data.
            return ChangePriority.ExtensibleStorage;
        }

        UpdaterId IUpdater.GetUpdaterId()
        {
            return m_updaterId;
        }

        string IUpdater.GetUpdaterName()
        {
            return "Customize on Planting Change Updater";
        }
    }
}
