/*
 * Extends a chain of trees while place-and-connect mode is on. Each time one planting family
 * instance is added, its UniqueId goes into the shared list of selected trees and the planting
 * group is rebuilt. The constructor registers the updater and a trigger for additions in the
 * Planting category, and Revit calls Execute with the added ids. State lives in
 * ApplicationSettings, which this class both reads and writes: the tree list, the next element,
 * the Esc count and the current group in CurSpl.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using AssemblyContentParameterSettings;
using AssemblyContentParameterSettings.Common;
using TestTreeApp.Common;
using TestTreeApp.Handlers;

namespace TestTreeApp.Updater
{
    public class PlaceAndConnectBuilder : IUpdater
    {
        private UpdaterId updaterId;

        public PlaceAndConnectBuilder(AddInId addInId)
        {
            SetUpdaterID(new UpdaterId(
                addInId,
                new Guid("6b0f88b2-f12b-4c6d-ab51-39154aa2ec91")));
            Register();
            Trigger();
        }

        private UpdaterId GetUpdaterID()
        {
            return updaterId;
        }

        private void SetUpdaterID(UpdaterId value)
        {
            updaterId = value;
        }

        private void Register()
        {
            if (UpdaterRegistry.IsUpdaterRegistered(GetUpdaterID()))
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterID());
                UpdaterRegistry.UnregisterUpdater(GetUpdaterID());
            }

            // The updater is registered as optional, and any earlier registration under the same
            // id is removed first.
            UpdaterRegistry.RegisterUpdater(this, true);
        }

        private void Trigger()
        {
            if (GetUpdaterID() != null && UpdaterRegistry.IsUpdaterRegistered(GetUpdaterID()))
            {
                UpdaterRegistry.RemoveAllTriggers(GetUpdaterID());

                // Only element additions in Planting fire this updater; edits and deletions do
                // not.
                UpdaterRegistry.AddTrigger(
                    GetUpdaterID(),
                    new ElementCategoryFilter(BuiltInCategory.OST_Planting),
                    Element.GetChangeTypeElementAddition());
            }
        }

        void IUpdater.Execute(UpdaterData data)
        {
            // Skipped during synchronization, while line scatter is Active, and unless
            // PlaceAndConnect is Working.
            if (SyncStateTracker.IsSynchronizing()) return;

            if (ApplicationSettings.LineScatterActive != LineScatterActive.Active)
            {
                if (ApplicationSettings.PlaceAndConnect == PlaceAndConnect.Working)
                {
                    var doc = data.GetDocument();

                    var ids = data.GetAddedElementIds();

                    // Only a single added element is handled; adding several planting elements in
                    // one change does nothing here.
                    if (ids.Count == 1)
                    {
                        var element = doc.GetElement(ids.ElementAt(0));

                            // The runtime type name must be exactly FamilyInstance.
                            if (element.GetType().Name == "FamilyInstance" && element.Category.Id == new ElementId(BuiltInCategory.OST_Planting))
                            {
                                // Records that a double Esc is now needed and remembers the new
                                // tree as the next element.
                                ApplicationSettings.EscCount = EscCount.DoubleEsc;
                                ApplicationSettings.NextElmnt = element;

                                // With two or more trees already listed,
                                // AddNewTreeToTheRightPosition returns the list with the new
                                // UniqueId placed in it; with zero or one, the UniqueId is
                                // appended. For example, one listed tree plus the new one gives
                                // two and the group below is built, while an empty list gives one
                                // and no group.
                                if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
                                {
                                    ApplicationSettings.SelectedElmnts.Trees = TreeConnection.Main.AddNewTreeToTheRightPosition(doc, ApplicationSettings.SelectedElmnts.Trees, element.UniqueId);
                                }
                                else
                                {
                                    ApplicationSettings.SelectedElmnts.Trees.Add(element.UniqueId);
                                }

                                if (ApplicationSettings.SelectedElmnts.Trees.Count > 1)
                                {
                                    // The height passed on is the highest Z among the trees'
                                    // location points, not an average. Every listed UniqueId must
                                    // resolve to an element whose Location is a LocationPoint, or
                                    // the lookup and cast fail.
                                    var avrRegHght = ApplicationSettings.SelectedElmnts.Trees
                                        .Select(doc.GetElement)
                                        .Select(x => x.Location)
                                        .Cast<LocationPoint>()
                                        .Select(x => x.Point)
                                        .Select(x => x.Z)
                                        .Max();

                                    // The rebuilt group replaces CurSpl and reuses the first item
                                    // of the previous CurSpl.
                                    ApplicationSettings.CurSpl = TreeConnection.Main.BuildPlantingGroup(doc, ApplicationSettings.SelectedElmnts.Trees, ApplicationSettings.CurSpl.Item1, avrRegHght, true);
                                }
                            }
                    }
                }
            }
        }

        string IUpdater.GetAdditionalInformation()
        {
            return "Updates the tree connection line data for each changed assembly instance.";
        }

        ChangePriority IUpdater.GetChangePriority()
        {
            return ChangePriority.Connections;
        }

        UpdaterId IUpdater.GetUpdaterId()
        {
            return GetUpdaterID();
        }

        string IUpdater.GetUpdaterName()
        {
            return "Connection line well auto tree selection";
        }
    }
}
