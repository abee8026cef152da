/*
 * Builds and maintains one imported link file as a tree node in the main view. Its LinkElements
 * are grouped into category child nodes: topography, roadways, and alignments sub-grouped by
 * alignment name. Configure derives all node state from the element list. ReloadLinkFile re-runs
 * Configure after a re-import, then re-applies the stored coordinate system and bounding box
 * center to the new elements. Reload, delete and unload requests are passed on to each element in
 * turn, and the coordinate system and center are pushed down the same way.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultilangManagerNS;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.LinkElementComparerNS;
using InsertCivilData.Entities.LinkFileImporterNS;
using InsertCivilData.Entities.MessagesManagerNS.GapedRoadMessageNS;
using InsertCivilData.IoC;
using System;

namespace InsertCivilData.Entities.MainViewItemNS
{
    internal class LinkFile : ViewItem
    {
        /// <summary>
        /// Configure resolves the material and category lists through the IoC container, so the
        /// container must be set up before a LinkFile is built.
        /// </summary>
        public LinkFile(IList<LinkElement> linkElements, string path)
        {
            Configure(linkElements, path);
        }

        private string GetNoneElementsSelectedText()
        {
            return IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NoneElementsSelected);
        }

        private string GetSeveralElementsSelectedText()
        {
            return IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.AsSelected);
        }

        private string GetAllElementsSelectedText()
        {
            return IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.AllElementsSelected);
        }

        public CoordinateSystem CoordinateSystem { get; private set; }
        public IList<LinkElement> LinkElements { get; private set; }
        public XYZ LinkFileBoundingBoxCenter { get; private set; }

        private void Configure(IList<LinkElement> linkElements, string path)
        {
            MaterialList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
            CategoryList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();
            
            CivilElementType = CivilElementType.LinkFile;
            Type = GetFileName(path);
            LinkElements = linkElements;
            // Items is built from LinkElements, so this must come after the assignment above;
            // IsEnabled is then true only if at least one category node is enabled, and false when
            // there are no groups.
            Items = GetItemsWithCategory();
            IsEnabled = Items.Any(x => x.IsEnabled);
            FilePath = path;
            IsButtonVisible = true;
            Status = CheckStatus();
            IsVisibleInListBox = true;
            IsFolded = true;
            // These collectors run after Items and IsLinkFileItem are set, which they depend on by
            // their position here.
            CollectElementIdsFromItems();
            IsLinkFileItem = true;
            IsCategoryApplicable = CollectIsCategoryApplicableFromItems();
            CollectMaterialFromItems();
            CollectCategoryFromItems();
        }

        private string GetFileName(string filePath)
        {
            return Path.GetFileName(filePath);
        }

        /// <summary>
        /// An element with no part selected is deleted from the document rather than reloaded, so
        /// deselected elements disappear on reload.
        /// </summary>
        public void ReLoad(Document doc)
        {
            foreach (LinkElement linkElement in LinkElements)
            {
                if (!linkElement.IsAnyPartSelected())
                    linkElement.Delete(doc);

                else
                    linkElement.ReLoad(doc);
            }
            // Local time as the long date, two spaces, then the long time.
            LoadDate = System.DateTime.Now.ToLongDateString() + "  " + System.DateTime.Now.ToLongTimeString();
            CheckForGapMessage();
        }

        private void CheckForGapMessage()
        {
            // Only roadway elements are checked, and a single message is posted however many of
            // them are gaped.
            if (!LinkElements.Where(x => x is RoadwayLinkElement).Cast<RoadwayLinkElement>().Any(x => x.IsGaped)) return;

            var message = IoCContainer.ResolveMain<IGapedRoadMessage>();
            message.Post();
        }

        public override ViewItem Copy()
        {
            // Each element is copied through its own Copy and a new LinkFile is configured from
            // the copies; the coordinate system and center are set afterwards because Configure
            // does not carry them over.
            var copy = new LinkFile(LinkElements.Select(s => s.Copy()).Cast<LinkElement>().ToList(), FilePath);
            copy.SetCoordinateSystem(CoordinateSystem);
            copy.SetCenterPoint(LinkFileBoundingBoxCenter);
            return copy;
        }

        private IList<ViewItem> GetItemsWithCategory()
        {
            var items = new List<ViewItem>();
            // A group node is added only when it has members, and elements of any other
            // CivilElementType are placed in no group.
            var toposLinkFiles = LinkElements.Where(x => x.CivilElementType.Equals(CivilElementType.Topography)).ToList();

            if (toposLinkFiles.Any())
            {
                var viewItem = new ViewItem(IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.GroupNameTopos), toposLinkFiles.Cast<ViewItem>().ToList(), 
                    CivilElementType.TopographyCategoryNode);
                items.Add(viewItem);
            }
            var roadwaysLinkFiles = LinkElements.Where(x => x.CivilElementType.Equals(CivilElementType.Roadway)).ToList();

            if (roadwaysLinkFiles.Any())
            {
                var viewItem = new ViewItem(IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.GroupNameRoadways), roadwaysLinkFiles.Cast<ViewItem>().ToList(),
                    CivilElementType.RoadwayCategoryNode);
                items.Add(viewItem);
            }

            var alignmentsLinkFiles = LinkElements.Where(x => x.CivilElementType.Equals(CivilElementType.AlignmentWithProfile)).ToList();

            if (alignmentsLinkFiles.Any())
            {
                // For example, alignment elements named A, A and B give two Alignment nodes, A
                // with two children and B with one.
                var alignmentItems = alignmentsLinkFiles.OfType<AlignmentWithProfileLinkElement>()
                    .GroupBy(x => x.AlignmentName)
                    .Select(s => new ViewItem(s.Key, s.Cast<ViewItem>().ToList(), CivilElementType.Alignment)).ToList();

                var viewItem = new ViewItem(IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.GroupNameAlignment), alignmentItems,
                    CivilElementType.AlignmentCategoryNode);
                items.Add(viewItem);
            }

            return items;
        }

        public void SetCoordinateSystem(CoordinateSystem coordinateSystem)
        {
            CoordinateSystem = coordinateSystem;
            foreach (LinkElement linkElement in LinkElements)
            {
                linkElement.SetCoordinateSystem(coordinateSystem);
            }
        }

        public void CalculateInsertPoint(Document doc)
        {
            // Elements whose bounding box is null are dropped; if none remain, the existing center
            // is left unchanged.
            var boundingBoxes = LinkElements.Select(s => s.CalculateBoundingBox(doc)).Where(x => x != null).ToList();
            var uniteBox = UniteBoundingBoxes(boundingBoxes);
            if (uniteBox == null) return;
            // For example, Min (0,0,0) and Max (10,4,2) give the center (5,2,1).
            var center = (uniteBox.Min + uniteBox.Max) * 0.5;
            SetCenterPoint(center);
        }

        public void SetCenterPoint(XYZ centerPoint)
        {
            LinkFileBoundingBoxCenter = centerPoint;
            foreach (LinkElement linkElement in LinkElements)
            {
                linkElement.LinkFileBoundingBoxCenter = LinkFileBoundingBoxCenter;
            }
        }

        /// <summary>
        /// Takes the smallest Min and largest Max on each axis separately; for example, boxes
        /// (0,0,0)-(2,2,2) and (1,-1,0)-(3,1,1) unite to (0,-1,0)-(3,2,2).
        /// </summary>
        private BoundingBoxXYZ UniteBoundingBoxes(List<BoundingBoxXYZ> boundingBoxes)
        {
            if (!boundingBoxes.Any()) return null;

            var mins = boundingBoxes.Select(s => s.Min).ToList();
            var maxes = boundingBoxes.Select(s => s.Max).ToList();

            var boundingMinX = mins.Min(s => s.X);
            var boundingMinY = mins.Min(s => s.Y);
            var boundingMinZ = mins.Min(s => s.Z);

            var boundingMaxX = maxes.Max(s => s.X);
            var boundingMaxY = maxes.Max(s => s.Y);
            var boundingMaxZ = maxes.Max(s => s.Z);

            var min = new XYZ(boundingMinX, boundingMinY, boundingMinZ);
            var max = new XYZ(boundingMaxX, boundingMaxY, boundingMaxZ);

            return new BoundingBoxXYZ { Min = min, Max = max };
        }

        public bool IsValid()
        {
            // True if at least one element is valid, so an empty list is invalid.
            return LinkElements.Any(x => x.IsValid());
        }

        private Common.Status CheckStatus()
        {
            // An empty list counts as all deleted and yields Deleted; otherwise any Incomplete
            // element makes the file Incomplete, ahead of Complete.
            var allStatuses = LinkElements.Select(s => s.Status).ToList();

            if (allStatuses.All(x => x.Equals(Common.Status.Deleted)))
                return Common.Status.Deleted;
            if (allStatuses.Any(x => x.Equals(Common.Status.Incomplete)))
                return Common.Status.Incomplete;

            return Common.Status.Complete;
        }

        public override void Delete(Document doc)
        {
            foreach (LinkElement linkElement in LinkElements)
            {
                linkElement.Delete(doc);
            }
            // Visibility in the list is recomputed after all elements are deleted.
            IsVisibleInListBox = GetItemVisibility(this);
        }

        public override ViewResult Explode(Document doc)
        {
            // No work is done here; success is always returned.
            return ViewResult.Succeed;
        }

        public string GetVisibleElementsString()
        {
            // The "none" test looks only at enabled elements, while the single and "all" tests
            // count every element. For example, with three elements, one selected returns its
            // description, all three return the "all" text, and two return the "several" text.
            var item = LinkElements.Where(x => x.IsEnabled).Any(x => x.IsAnyPartSelected());

            if (item == false) return GetNoneElementsSelectedText();
            if (LinkElements.Count(x => x.IsAnyPartSelected()) == 1) return LinkElements.FirstOrDefault(x => x.IsAnyPartSelected())?.GetDescription() ?? string.Empty;
            if (LinkElements.All(x => x.IsAnyPartSelected())) return GetAllElementsSelectedText();

            return GetSeveralElementsSelectedText();
        }

        public void ReassignVisibility(Autodesk.Revit.UI.UIApplication uiApp, LinkFile iniCopy)
        {
            foreach (LinkElement aftLinkElement in LinkElements)
            {
                // The matching initial element is the first one in the copy with the same
                // CivilElementType and Type; elements with no match keep their visibility.
                LinkElement iniLinkElement = GetIniLinkElement(iniCopy, aftLinkElement);

                if (iniLinkElement != null)
                    aftLinkElement.ReassignVisibility(uiApp, iniLinkElement);
            }
        }

        private LinkElement GetIniLinkElement(LinkFile iniCopy, LinkElement linkElement)
        {
            return iniCopy.LinkElements.FirstOrDefault(x => x.CivilElementType.Equals(linkElement.CivilElementType) && x.Type.Equals(linkElement.Type));
        }

        public override void Unload(Document doc)
        {
            foreach (var linkElement in LinkElements)
            {
                linkElement.Unload(doc);
            }
        }

        /// <summary>
        /// Returns false with nothing changed when the import yields no file or no element survives
        /// comparison. The ids to delete are taken from the old LinkElements before Configure
        /// replaces them. The stored coordinate system and center are then re-applied to the new
        /// elements before ReLoad. Leftover elements are deleted last.
        /// </summary>
        public bool ReloadLinkFile(Document doc, string path)
        {
            var linkElements = CollectLinkElements(doc, path);
            if (!linkElements.Any()) return false;
            var idsToDelete = CollectIdsToDelete(linkElements);

            Configure(linkElements, path);
            SetCoordinateSystem(CoordinateSystem);
            SetCenterPoint(LinkFileBoundingBoxCenter);
            ReLoad(doc);
            DeleteLeftElements(doc, idsToDelete);
            return true;
        }

        private void DeleteLeftElements(Document doc, IList<ElementId> idsToDelete)
        {
            // Ids that no longer resolve to a valid element are skipped, and doc.Delete is not
            // called when nothing remains.
            var toDeleteIds = idsToDelete.Select(doc.GetElement).Where(x => (x?.IsValidObject ?? false)).Select(s => s.Id).ToList();
            if (!toDeleteIds.Any()) return;
            doc.Delete(toDeleteIds);
        }

        private IList<ElementId> CollectIdsToDelete(IList<LinkElement> linkElements)
        {
            // Old elements absent from the new list, by LinkElement equality, give up their ids;
            // Distinct keeps a shared id from being listed twice.
            return LinkElements.Except(linkElements).SelectMany(s => s.ElementIds).Distinct().ToList();
        }

        private IList<LinkElement> CollectLinkElements(Document doc, string path)
        {
            var importer = IoCContainer.ResolveMain<ILinkFileImporter>();
            var newLinkFile = importer.Import(doc, path);

            if (newLinkFile == null) return new List<LinkElement>();

            var newLinkElements = newLinkFile.LinkElements;
            return GetNewLinkElementsByCompare(newLinkElements);
        }

        private IList<LinkElement> GetNewLinkElementsByCompare(IList<LinkElement> newLinkElements)
        {
            // Each imported element is passed to the comparer together with the current
            // LinkElements, and null results are dropped from the new list.
            return newLinkElements.Select(s => IoCContainer.ResolveMain<ILinkElementComparer>().Get(s, LinkElements))
                .Where(x => x != null).ToList();
        }
    }
}
