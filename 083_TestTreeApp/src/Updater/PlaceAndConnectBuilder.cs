/*
 * Reacts while a place-and-connect mode is running, when one planting element is added. It records
 * the new element in ApplicationSettings and inserts its UniqueId into the selected tree list,
 * placed by TreeConnection.Main when other trees are already selected. Once two or more trees are
 * selected, it rebuilds the planting group at the highest tree's Z and stores the result in
 * ApplicationSettings.CurSpl.
 */
#region Namespaces
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using System;
using System.Collections.Generic;
using System.Linq;
using TestTreeApp.Handlers;
#endregion

namespace TestTreeApp.Updater
{
    public class PlaceAndConnectBuilder : IUpdater
    {
        /// <summary>
        /// Assigned in the constructor before registration, because the registry calls and
        /// IUpdater.GetUpdaterId all read it.
        /// </summary>
        private UpdaterId m_updaterId;

        public PlaceAndConnectBuilder(AddInId addInId)
        {
            SetUpdaterId(new UpdaterId(addInId, new Guid(i.em(1474267374))));
            CheckUpdaterRegistering();
            AbortIfFamilies();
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
        /// Unregisters any earlier updater with the same id so that RegisterUpdater does not reject
        /// a duplicate, then registers this instance as optional.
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

        private void AbortIfFamilies()
        {
            if (GetUpdaterId() != null && UpdaterRegistry.IsUpdaterRegistered(GetUpdaterId()))
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterId());
                // Only additions of planting elements fire this updater; edits and deletions do
                // not.
                UpdaterRegistry.AddTrigger(GetUpdaterId(), new ElementCategoryFilter(BuiltInCategory.OST_Planting), Element.GetChangeTypeElementAddition());
            }
        }

        /// <summary>
        /// Returns at once when d.ec() is true or line scatter is active.
        /// </summary>
        void IUpdater.Execute(UpdaterData data)
        {
            if (d.ec())
            {
                return;
            }
            if (ApplicationSettings.LineScatterActive == LineScatterActive.Active)
            {
                return;
            }

            if (ApplicationSettings.PlaceAndConnect == PlaceAndConnect.Working)
            {
                Document document = data.GetDocument();
                ICollection<ElementId> collection = data.GetAddedElementIds();
                // Any transaction adding zero or several elements is ignored, so only
                // one-at-a-time placement is handled.
                if (collection.Count == 1)
                {
                    Element element = document.GetElement(collection.ElementAt(0));
                    
                    if (element.GetType().Name == i.em(1474270737) && element.Category.Id == new ElementId(BuiltInCategory.OST_Planting))
                    {
                        // Records the new element and an escape-count state for the
                        // place-and-connect handlers to read.
                        ApplicationSettings.EscCount = EscCount.DoubleEsc;
                        ApplicationSettings.NextElmnt = element;
                        
                        // With two or more trees already selected, the new UniqueId is inserted by
                        // position; with one or none it is simply appended.
                        if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
                        {
                            ApplicationSettings.SelectedElmnts.Trees = TestTreeApp.TreeConnection.Main.AddNewTreeToTheRightPosition(document, ApplicationSettings.SelectedElmnts.Trees, element.UniqueId);
                        }
                        else
                        {
                            ApplicationSettings.SelectedElmnts.Trees.Add(element.UniqueId);
                        }
                        if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
                        {
                            // Takes the largest Z of all selected tree points as the group's
                            // height. For example, with trees at Z = 2, 7 and 5, it passes 7. The
                            // cast throws if any tree has no point location.
                            double lastOffSet = ApplicationSettings.SelectedElmnts.Trees.Select(n => document.GetElement(n)).Select(e => e.Location).Cast<LocationPoint>().Select(lp => lp.Point).Select(xyz => xyz.Z).Max();
                            // Reads CurSpl.Item1, so CurSpl must already hold a value before the
                            // second tree is placed.
                            ApplicationSettings.CurSpl = TestTreeApp.TreeConnection.Main.BuildPlantingGroup(document, ApplicationSettings.SelectedElmnts.Trees, ApplicationSettings.CurSpl.Item1, lastOffSet, true);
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
            return ChangePriority.MEPElements;
        }
        UpdaterId IUpdater.GetUpdaterId()
        {
            UpdaterId m_updaterId = GetUpdaterId();
            return m_updaterId;
        }
        string IUpdater.GetUpdaterName()
        {
            return i.em(1474267355);
        }
    }
}
