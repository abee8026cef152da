/*
 * Provides the floor-plan command that rebuilds filled regions for tagged floors and topography
 * surfaces, either across the project or only in the active view. Execute stores the document in a
 * field that the helpers read, then ModifyAllFilledRegions asks for confirmation and works inside
 * one transaction group. A first transaction collects the host elements, builds a list per host,
 * and prunes and deletes stale regions; each host is then passed to CreateFilledRegion with its
 * list. MessagePoster.Post then decides whether the whole group is kept as one undo step or rolled
 * back.
 */
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CreateFilledRegionFromSurface_2019.Command;
using FilledRegionMy;
using FilledRegionMy.Common;
using FilledRegionMy.MessagesNS.MessagePosterNS;
using System;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;

namespace FilledRegionMy.Command
{
    [Transaction(TransactionMode.Manual)]
    public class ModifyAllCommand : IExternalCommand, IExternalCommandAvailability
    {
        private Document _doc;
        private bool     _shouldAddToTransactionGroupParameters;

        /// <summary>
        /// Exceptions, or a missing document or view, make the command unavailable rather than
        /// failing.
        /// </summary>
        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories)
        {
            try
            {
                UIDocument uiDoc = applicationData?.ActiveUIDocument;
                View       view  = uiDoc?.ActiveGraphicalView;
                if (view == null) return false;
                return (view.ViewType == Autodesk.Revit.DB.ViewType.FloorPlan);
            }
            catch
            {
                return false;
            }
        }

        public Autodesk.Revit.UI.Result Execute(ExternalCommandData commandData,
                                                ref string          message, ElementSet elements)
        {

            UIApplication uiapp = commandData.Application;
            Application   app   = uiapp.Application;
            UIDocument    uidoc = uiapp.ActiveUIDocument;
            _doc = uidoc.Document;
            new CheckMulti.clCheck(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
            Localizer.Initialize();
            try
            {
                // Cleared so that only this run can trigger the alert shown below.
                Data.IsAlertMessageNeeded = false;
                ModifyAllFilledRegions();
                if (Data.IsAlertMessageNeeded)
                {
                    Data.ShowTypeWithDifferentMaterialExistAllertMessage();
                }
                return Result.Succeeded;
            }
            catch (Exception)
            {
                // Any exception ends the command as Failed without setting message.
                return Result.Failed;
            }
        }

        private void ModifyAllFilledRegions()
        {
            if (!IsContinue()) return;
            List<Element>        roomsList    = new List<Element>();
            var                  surfacesList = new List<List<Element>>();

            // This static flag is reset so that a value from an earlier run does not carry over.
            ParametersSetter.AreDoubleParametersWereFound = false;
            using (TransactionGroup tr = new TransactionGroup(_doc))
            {
                tr.Start(Localizer.Translate(" Create filled regions"));
                using (Transaction t = new Transaction(_doc))
                {
                    t.Start("Create filled regions.Start");
                    roomsList = GetRoomElements();
                    surfacesList = SeparateRooms(roomsList);
                    DeleteUnnecessaryRegions(roomsList);
                    DeleteDublicatingRegions(roomsList);
                    t.Commit();
                }
                // roomsList and surfacesList are index-aligned, one entry per host, so the i-th
                // host gets the i-th id list.
                List<ElementId> roomIdsList   = roomsList.Select(room => room.Id).ToList();
                List<List<ElementId>> surfaceIds = surfacesList.Select(surface => surface.Select(item => item.Id).ToList()).ToList();
                for (int i = 0; i < roomsList.Count; i++)
                {
                    CreateFilledRegionFromSurface_2019Command.CreateFilledRegion(_doc, surfaceIds[i], roomIdsList[i]);
                }
                // Assimilate merges the committed transactions into one undo entry. RollBack
                // undoes them all, including the pruning and deletion committed above.
                bool flag = MessagePoster.Post(_doc);
                if (flag)
                {
                    tr.Assimilate();
                }
                else
                {
                    tr.RollBack();
                }
            }
        }
        

        private bool IsContinue()
        {
            // Yes continues, and the verification box picks the scope as recorded below. With
            // AllowCancellation false, the dialog can only be closed with a button.
            TaskDialog mainDialog = new TaskDialog(Localizer.Translate("Modify All"))
            {
                MainContent = Localizer.Translate("Processing all FilledRegion in projects if do not pick any Elevation. Continue?"),
                MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                CommonButtons = TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No,
                DefaultButton = TaskDialogResult.Cancel,
                AllowCancellation = false,
                VerificationText = Localizer.Translate("Select FilledRegions on the current view."),
                TitleAutoPrefix = false
            };
            var result = mainDialog.Show();
            bool dialogResult = result == TaskDialogResult.Yes;
            // An unchecked verification box means the whole project is processed. A checked box
            // limits the run to regions owned by the active view.
            _shouldAddToTransactionGroupParameters = !mainDialog.WasVerificationChecked();
            return dialogResult;
        }

        private List<Element> GetRoomElements()
        {
            // Hosts are elements that carry the identity storage schema and are floors or
            // topography surfaces.
            var storageFilter = new ExtensibleStorageFilter(new Guid(Data.IdentityStorageGuid));
            var roomsFilter = new List<ElementFilter>
            {
                new ElementClassFilter(typeof(Floor)),
                new ElementClassFilter(typeof(Autodesk.Revit.DB.Architecture.TopographySurface)),
            };
            var finalFilter = new LogicalAndFilter(storageFilter, new LogicalOrFilter(roomsFilter));
            var roomsList = new FilteredElementCollector(_doc).WherePasses(finalFilter).ToList();
            // Drops elements whose bounding box has no height, that is, where Max.Z equals Min.Z.
            roomsList = roomsList.Where(elem =>elem.get_BoundingBox(null).Max.Z > elem.get_BoundingBox(null).Min.Z).ToList();
            // Project mode keeps every host. View mode keeps only hosts with a recorded element
            // owned by the active view.
            var resultList = _shouldAddToTransactionGroupParameters ? roomsList : roomsList.Where(IsElementFilledRegion).ToList();
            return resultList;
        }

        private List<List<Element>> SeparateRooms(List<Element> elements)
        {
            var surfacesList = new List<List<Element>>();
            // In project mode, each host's list is just the host. In view mode, regions in the
            // active view are recorded first, and the list is then the distinct owner views of all
            // the host's recorded elements.
            if (_shouldAddToTransactionGroupParameters)
            {
                elements.ForEach(room => surfacesList.Add(new List<Element> { room }));
            }
            else
            {
                elements.ForEach(room =>
                {
                    IdentityStorage.RecordFilledRegionsInView(room, _doc.ActiveView);
                    surfacesList.Add(IdentityStorage.GetHostedElements(room).Select(region => _doc.GetElement(region.OwnerViewId)).Distinct().ToList());
                });
            }
            return surfacesList;
        }

        private void DeleteUnnecessaryRegions(List<Element> elements)
        {
            // Project mode passes every host to IdentityStorage for pruning. View mode ties the
            // hosts to the active view instead.
            if (_shouldAddToTransactionGroupParameters)
            {
                IdentityStorage.PruneAllHostedElements(elements);
            }
            else
            {
                IdentityStorage.AssignViewToElements(elements, _doc.ActiveView);
            }
        }

        private void DeleteDublicatingRegions(List<Element> elements)
        {
            // Candidates are FilledRegions that carry the identity schema and whose own recorded
            // elements include one in the active view.
            var storageFilter = new LogicalAndFilter(new ExtensibleStorageFilter(new Guid(Data.IdentityStorageGuid))
                                                   , new ElementClassFilter(typeof(FilledRegion)));
            var regionElements = new FilteredElementCollector(_doc).WherePasses(storageFilter).Where(IsElementFilledRegion).ToList();
            if (!_shouldAddToTransactionGroupParameters)
            {
                // View mode narrows this to regions owned by the active view whose Mark is a
                // single space. A missing Mark counts as empty and is excluded.
                regionElements = regionElements.Cast<FilledRegion>().Where(x => (x.get_Parameter(BuiltInParameter.ALL_MODEL_MARK)?.AsString() ?? string.Empty).Equals(" "))
                                 .Where(CheckActiveViewThatContainsElement).Cast<Element>().ToList();
            }
            // Delete is skipped when nothing matched.
            if (regionElements.Any())
            {
                _doc.Delete(regionElements.Select(x => x.Id).ToList());
            }
        }

        private bool IsElementFilledRegion(Element elem)
        {
            var list = IdentityStorage.GetHostedElements(elem);
            // True when any element recorded for this element is owned by the active view.
            bool any = list.Where(x => x.OwnerViewId.Equals(_doc.ActiveView.Id)).Any(CheckActiveViewThatContainsElement);
            return any;
        }

        private bool CheckActiveViewThatContainsElement(Element x)
        {
            return x.OwnerViewId.Equals(_doc.ActiveView.Id);
        }

        private bool CheckActiveViewThatContainsElement(FilledRegion x)
        {
            return x.OwnerViewId.Equals(_doc.ActiveView.Id);
        }
    }
}
