/*
 * Registers a Revit dynamic model updater that reacts to edits of planting, line and assembly
 * elements carrying this add-in's extensible storage data. The constructor builds the updater id,
 * registers the updater and then attaches triggers, each pairing a category filter with a schema
 * filter. When Revit calls Execute after a qualifying change, modified plants and named curves are
 * refreshed through UpdateElements, and their related assembly unique ids are gathered through
 * StorageUtils. Each distinct assembly is then re-stored and listed in a dialog. Execute does
 * nothing in debug mode, while LineScatter is active, or when the UpdateElements setting is not
 * Working.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using TestTreeApp.Common;
using TestTreeApp.Handlers;

namespace TestTreeApp.Updater
{
    public class UpdaterClass : IUpdater
    {
        /// <summary>
        /// The call order matters: AddTriggers attaches triggers only when the registry reports the
        /// updater as registered, so RegisterUpdater must run first.
        /// </summary>
        public UpdaterClass(AddInId addInId)
        {
            // The id combines the add-in's AddInId with a fixed GUID, so every instance created
            // for the same add-in maps to the same registry entry.
            UpdaterId = new UpdaterId(addInId, new Guid("70bce49e-a3b5-4353-8523-95b289a4f100"));
            RegisterUpdater();
            AddTriggers();
        }

        private UpdaterId UpdaterId { get; set; }

        /// <summary>
        /// Revit rejects registering an id that is already registered, so an earlier registration
        /// under the same id is stripped of triggers and unregistered first; the true argument
        /// marks the updater as optional.
        /// </summary>
        private void RegisterUpdater()
        {
            var registered = UpdaterRegistry.IsUpdaterRegistered(UpdaterId);
            if (registered)
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);
                UpdaterRegistry.UnregisterUpdater(UpdaterId);
            }

            UpdaterRegistry.RegisterUpdater(this, true);
        }

        /// <summary>
        /// Each trigger ANDs a category filter with an ExtensibleStorageFilter, so only elements of
        /// that category that also hold data in the schema StorageUtils returns for the given
        /// StorageMode fire the updater. Existing triggers are removed first so repeated calls do
        /// not stack them.
        /// </summary>
        private void AddTriggers()
        {
            var registered = UpdaterId != null && UpdaterRegistry.IsUpdaterRegistered(UpdaterId);
            if (registered)
            {
                UpdaterRegistry.RemoveAllTriggers(UpdaterId);

                var categoryFilterPlanting = new LogicalAndFilter(new List<ElementFilter>
                {
                    new ElementCategoryFilter(BuiltInCategory.OST_Planting),
                    new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewPlant)))
                });
                // Planting fires only on geometry changes, while lines and assemblies below fire
                // on any change.
                UpdaterRegistry.AddTrigger(UpdaterId, categoryFilterPlanting, Element.GetChangeTypeGeometry());

                var categoryFilterSpline = new LogicalAndFilter(new List<ElementFilter>
                {
                    new ElementCategoryFilter(BuiltInCategory.OST_Lines),
                    new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.NewSpline)))
                });
                UpdaterRegistry.AddTrigger(UpdaterId, categoryFilterSpline, Element.GetChangeTypeAny());

                var categoryFilterAssemb = new LogicalAndFilter(new List<ElementFilter>
                {
                    new ElementCategoryFilter(BuiltInCategory.OST_Assemblies),
                    new ExtensibleStorageFilter(new Guid(StorageUtils.GetStorageGuid(StorageMode.LineScatterAsmbl)))
                });
                UpdaterRegistry.AddTrigger(UpdaterId, categoryFilterAssemb, Element.GetChangeTypeAny());

            }
        }

        /// <summary>
        /// Only modified ids are examined, so newly added or deleted elements are ignored here.
        /// </summary>
        void IUpdater.Execute(UpdaterData data)
        {
            if (!DebugMode.IsActive())
            {
                //Если не запущен LineScatter и запуск инструментом настроек TreeConnectionLine
                if (ApplicationSettings.LineScatterActive != LineScatterActive.Active &&
                    ApplicationSettings.UpdateElements == TestTreeApp.Handlers.UpdateElements.Working)
                {
                    var doc = data.GetDocument();
                    var ids = data.GetModifiedElementIds();
                    var commentsInput = new List<string>();

                    var planting = StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewPlant);
                    if (planting != null)
                    {
                        var fieldPlantType = planting.GetField("Type");

                        // A lazy query: it is re-run by Any, the foreach and the Select below,
                        // each time against the current document.
                        var elPlant = ids.Select(doc.GetElement)
                            .Where(el => el is FamilyInstance)
                            .Where(el => ((FamilyInstance)el).Symbol.IsValidObject)
                            .Where(el => ((FamilyInstance)el).Symbol.Family.Name.Equals("Деревья"));

                        if (elPlant != null && elPlant.Any())
                        {
                            //Обновить Type, если значение пустое
                            foreach (var element in elPlant)
                            {
                                // Each matching plant goes through UpdatePlanting before its
                                // assembly ids are read, so ObtColor sees the updated values.
                                UpdateElements.UpdatePlanting(doc, element, null);
                            }

                            try
                            {
                                // Any exception from reading colours or assembly ids is discarded,
                                // so this branch then contributes no ids and the spline branch
                                // still runs.
                                commentsInput.AddRange(StorageUtils.GetAssemblyUniqueIds(doc, elPlant.Select(el =>
                                {
                                    return StorageUtils.ObtColor(el);
                                }).ToList(), StorageMode.NewPlant));
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                    }


                    var spline =
                        StorageUtils.GetStorageIfExist(doc, false, StorageMode.NewSpline);
                    if (spline != null)
                    {
                        var fieldSplineType = spline.GetField("Type");

                        // Only curve elements whose Name equals the literal given here are
                        // processed; other lines matching the trigger are skipped.
                        var elSpline = ids.Select(doc.GetElement)
                            .Where(el => el is CurveElement)
                            .Where(el => ((CurveElement)el).Name.Equals("Штриховая"));

                        if (elSpline != null && elSpline.Any())
                        {
                            //Обновить Type, если значение пустое
                            foreach (var element in elSpline)
                            {
                                UpdateElements.UpdateSpline(doc, element as CurveElement);
                            }

                            try
                            {
                                commentsInput.AddRange(StorageUtils.GetAssemblyUniqueIds(doc, elSpline.Select(el =>
                                {
                                    return StorageUtils.ObtColor(el);
                                }).ToList(), StorageMode.NewSpline));
                            }
                            catch (Exception)
                            {
                                // ignored
                            }
                        }
                    }

                    //Модифицировать LineScatter расстояние до соседних деревьев
                    if (commentsInput != null)
                    {
                        if (commentsInput.Any())
                        {
                            // Both branches may report the same assembly, so ids are de-duplicated
                            // before being resolved through the unique-id overload of GetElement;
                            // for example, ids {a, b, a} give two elements.
                            var elemId = commentsInput
                                .Distinct().Select(doc.GetElement).ToList();

                            var assmbl = StorageUtils.GetStorageIfExist(doc, false, StorageMode.LineScatterAsmbl);
                            if (assmbl != null)
                            {
                                foreach (var item in elemId)
                                {
                                    // StorageShapes is called once per distinct assembly, with the
                                    // "Id" field name and true.
                                    StorageUtils.StorageShapes(doc, assmbl, item, "Id", true);
                                }

                                // The dialog appears only when the assembly schema exists, listing
                                // one assembly name per line after the translated heading.
                                TaskDialog.Show(Localization.Translate("Проверка"), Localization.Translate("Также необходимо проверить\r\n") +
                                                            "следующие групповые семейства:\r\n" +
                                                            System.Environment.NewLine + System.Environment.NewLine +
                                                            string.Join(System.Environment.NewLine,
                                                                elemId.Select(el => el.Name).ToList()));
                            }
                        }
                    }
                }
            }
        }

        string IUpdater.GetAdditionalInformation()
        {
            return "Автообновление данных - Tree, LineScatter, CurveElement";
        }

        ChangePriority IUpdater.GetChangePriority()
        {
            // A fixed priority band that Revit uses to order this updater among other updaters.
            return ChangePriority.MEPFixtures;
        }

        UpdaterId IUpdater.GetUpdaterId()
        {
            return UpdaterId;
        }

        string IUpdater.GetUpdaterName()
        {
            return "DAStreeUpdater";
        }
    }
}
