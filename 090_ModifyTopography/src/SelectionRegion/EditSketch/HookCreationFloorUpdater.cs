/*
 * Implements a Revit dynamic updater that EditSketchHandler registers with a trigger on floor
 * geometry changes. When it runs, it finds the sketch of the first modified floor and stores that
 * sketch's profile as curve loops in EditSketchHandler.SketchProfile. It then deletes the floor.
 * The updater id is built from the active add-in id and a fixed GUID and kept statically for the
 * registry calls. Any failure in Execute is swallowed and leaves SketchProfile unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using ModifyTopography.Storages;


namespace ModifyTopography.SelectionRegion.EditSketch
{
    internal class HookCreationFloorUpdater : IUpdater
    {
        public static UpdaterId UpdaterId;
        public static IUpdater Instance = null;
        public static readonly string UpdaterName = "HookCreationFloorUpdater";

        public ChangePriority GetChangePriority() => ChangePriority.FloorsRoofsStructuralWalls;

        public UpdaterId GetUpdaterId() => UpdaterId;

        public string GetUpdaterName() => UpdaterName;

        public string GetAdditionalInformation()
        {
            return "HookCreationFloorUpdater";
        }

        public HookCreationFloorUpdater(Document doc)
        {
            // Every new instance overwrites the shared static UpdaterId.
            UpdaterId = new UpdaterId(doc.Application.ActiveAddInId, Guids.GuidHookCreationFloorUpdater);
        }

        public void Execute(UpdaterData data)
        {
            try
            {
                var doc = data.GetDocument();

                var element = doc.GetElement(data.GetModifiedElementIds().First());

                // Picks the dependent Sketch whose own dependents of the element's type include
                // this element.
                var sketch = element.GetDependentElements(new ElementClassFilter(typeof(Sketch)))
                    .Select(x => doc.GetElement(x) as Sketch)
                    .Where(x => x.GetDependentElements(new ElementClassFilter(element.GetType()))
                        .Any(id => id.Equals(element.Id))).FirstOrDefault();

                // Each CurveArray in the profile becomes one CurveLoop.
                EditSketchHandler.SketchProfile = sketch.Profile.Cast<CurveArray>()
                    .Select(x => CurveLoop.Create(x.Cast<Curve>().ToList())).ToList();

                doc.Delete(new List<ElementId> { element.Id });
            }
            catch
            {
            }
        }
    }
}
