/*
 * Captures the sketch boundary of a floor whose geometry changed, then deletes that floor. Execute
 * takes the first modified element and finds its dependent Sketch that lists the element among its
 * own dependents. It turns each profile CurveArray into a CurveLoop and stores the list in
 * EditSketchHandler.SketchProfile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ModifyTopography.Storages;
using Autodesk.Revit.DB;

namespace ModifyTopography.SelectionRegion.EditSketch
{
    internal class HookCreationFloorUpdater : IUpdater
    {
        public static IUpdater Instance = null;
        /// <summary>
        /// This is static and every constructor call overwrites it, so GetUpdaterId returns the id
        /// of the latest instance.
        /// </summary>
        public static UpdaterId UpdaterId;
        public static readonly string UpdaterName = "HookCreationFloorUpdater";

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FloorsRoofsStructuralWalls;
        }

        public UpdaterId GetUpdaterId()
        {
            return UpdaterId;
        }

        public string GetUpdaterName()
        {
            return UpdaterName;
        }

        public string GetAdditionalInformation()
        {
            return nameof(HookCreationFloorUpdater);
        }

        public HookCreationFloorUpdater(Document doc)
        {
            UpdaterId = new UpdaterId(doc.Application.ActiveAddInId, Guids.GuidHookCreationFloorUpdater);
        }

        public void Execute(UpdaterData data)
        {
            // Failures are swallowed; if one happens before the profile is stored, for example a
            // null sketch, SketchProfile stays unchanged and the floor is kept.
            try
            {
                var doc = data.GetDocument();
                // Only the first modified id is handled; other floors changed in the same
                // transaction are left alone.
                var element = doc.GetElement(data.GetModifiedElementIds().First());
                var sketch = element.GetDependentElements(new ElementClassFilter(typeof(Sketch), false))
                    .Select(x => doc.GetElement(x) as Sketch)
                    .Where(x => x.GetDependentElements(new ElementClassFilter(element.GetType())).Any(id => id.Equals(element.Id)))
                    .FirstOrDefault();
                EditSketchHandler.SketchProfile = sketch.Profile.Cast<CurveArray>().Select(x=> CurveLoop.Create(x.Cast<Curve>().ToList())).ToList();
                doc.Delete(new List<ElementId> { element.Id });
            }
            catch
            {
            }
        }
    }
}
