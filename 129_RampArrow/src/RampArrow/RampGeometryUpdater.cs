using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;

namespace RampArrow
{
    /// <summary>
    /// The ramp's updater: a ramp that carries arrow settings gets its arrow rebuilt when it is
    /// added (a copy keeps its original's settings) or reshaped; the arrows of deleted ramps are
    /// deleted with them.
    /// </summary>
    public class RampGeometryUpdater : IUpdater
    {
        private readonly UpdaterId _updaterId;

        public RampGeometryUpdater(UIControlledApplication uiControlledApplication)
        {
            _updaterId = new UpdaterId(uiControlledApplication.ActiveAddInId, new Guid(Data.RampUpdaterGuid));
        }

        public void Execute(UpdaterData data)
        {
            Schema schema = RampExtensibleStorage.GetSchema();
            if (schema == null)
                return;
            Document doc = data.GetDocument();
            var command = new RampArrowCommand();
            foreach (ElementId id in data.GetAddedElementIds().Concat(data.GetModifiedElementIds()).ToList())
            {
                Element ramp = doc.GetElement(id);
                if (ramp != null && ramp.GetEntity(schema).IsValid())
                    command.ModifyFromRamp(ramp);
            }
            if (data.GetDeletedElementIds().Count == 0)
                return;
            // A deleted ramp's unique id no longer resolves, so its arrows are those whose ramp is
            // gone.
            var orphans = new FilteredElementCollector(doc).OfClass(typeof(DirectShape))
                .Where(ds => ds.Name.StartsWith(Data.DirectShapeNamePrefix) && GetRamp(ds) == null)
                .Select(ds => ds.Id).ToList();
            if (orphans.Count > 0)
                doc.Delete(orphans);
        }

        private static Element GetRamp(Element ds)
        {
            string idText = ds.Name.Substring(Data.DirectShapeNamePrefix.Length);
            return int.TryParse(idText, out int id) ? ds.Document.GetElement(new ElementId(id)) : ds.Document.GetElement(idText);
        }

        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FloorsRoofsStructuralWalls;
        }

        public string GetUpdaterName()
        {
            return nameof(RampGeometryUpdater);
        }

        public string GetAdditionalInformation()
        {
            return "Ramp arrow ramp updater";
        }
    }
}
