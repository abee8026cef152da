using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace SnapSketchPlan.Entities.PointsSelectorNS.LoadFamilyPointSelectorNS.Updater
{
    /// <summary>
    /// Runs when family instances are added. While a pick waits for a marker type, an added
    /// instance of that type gives its point and is deleted at once, so the marker never stays in
    /// the model.
    /// </summary>
    internal sealed class FamilyInsertUpdater : IUpdater, IFamilyInsertUpdaer
    {
        private static readonly Guid UpdaterGuid = new Guid("3d9e89f8-1971-4499-8522-54781491462f");
        private UpdaterId _updaterId;
        private ElementId _symbolId;
        private XYZ _point;

        public void Register(UIControlledApplication uiControlledApplication)
        {
            _updaterId = new UpdaterId(uiControlledApplication.ActiveAddInId, UpdaterGuid);
            UpdaterRegistry.RegisterUpdater(this, true);
            UpdaterRegistry.AddTrigger(_updaterId, new ElementClassFilter(typeof(FamilyInstance)), Element.GetChangeTypeElementAddition());
        }

        public void UnRegister()
        {
            UpdaterRegistry.UnregisterUpdater(_updaterId);
        }

        public void Watch(ElementId symbolId)
        {
            _symbolId = symbolId;
            _point = null;
        }

        /// <summary>
        /// Null when no marker was placed; the watch ends either way.
        /// </summary>
        public XYZ TakePoint()
        {
            var point = _point;
            _symbolId = null;
            _point = null;
            return point;
        }

        public void Execute(UpdaterData data)
        {
            if (_symbolId is null)
                return;

            var doc = data.GetDocument();
            foreach (var id in data.GetAddedElementIds())
            {
                if (!(doc.GetElement(id) is FamilyInstance instance) || instance.Symbol?.Id != _symbolId)
                    continue;

                _point = (instance.Location as LocationPoint)?.Point;
                doc.Delete(id);
            }
        }

        public string GetAdditionalInformation()
        {
            return "Takes the point of the placed snap marker and deletes the marker";
        }

        public ChangePriority GetChangePriority()
        {
            return ChangePriority.FreeStandingComponents;
        }

        public UpdaterId GetUpdaterId()
        {
            return _updaterId;
        }

        public string GetUpdaterName()
        {
            return nameof(FamilyInsertUpdater);
        }
    }
}
