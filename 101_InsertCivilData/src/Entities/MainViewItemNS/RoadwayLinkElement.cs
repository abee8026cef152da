/*
 * A list item for a roadway read from a civil XML file. Its constructors fill in cross sections,
 * station ranges, enabled, selection, material and category state, and a grouped list of profiles,
 * taking them from XML nodes, from saved values, from another roadway item, or from an existing
 * link plus a given list of cross sections. ReLoad removes the current Revit elements, builds a
 * Roadway from this item and stores the created element ids and the solid-to-cross-section map.
 * ReassignVisibility compares the item with an earlier state and then deletes it, deletes some
 * cross sections, reloads it or does nothing. Explode runs the exploder, then unloads the whole
 * file or deletes this item, depending on the answer to the posted message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Xml;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.CrossSectionDeleterNS;
using InsertCivilData.Entities.MainRevitEntitiesNS;
using InsertCivilData.Entities.MessagesManagerNS.LinkFileWillBeDeletedMessageNS;
using InsertCivilData.Entities.RoadExploderNS;
using InsertCivilData.Entities.RoadwayCreatorNS;
using InsertCivilData.Entities.RoadwayCrossSectionCollectorNS;
using InsertCivilData.Entities.RoadwayStaCollectorNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.IoC;


namespace InsertCivilData.Entities.MainViewItemNS
{
    /// <summary>
    /// Roadway link item whose geometry depends on its station range, its selected profile and
    /// which of its cross sections are selected.
    /// </summary>
    internal class RoadwayLinkElement : LinkElement
    {
        public RoadwayLinkElement(XmlNode roadwayNode, XmlDocument xmlDocument, CivilElementType civilElementType)
            : base(roadwayNode, xmlDocument, civilElementType)
        {
            // Cross sections must be set before CollectItemsAndProperties, because GetIsEnabled
            // calls Any() on CrossSectionElements.
            CrossSectionElements = CollectCrossSections(roadwayNode, xmlDocument);
            // All four station fields come from the first and last collected station, so the
            // current range starts out as the full range.
            GetStationsSta(roadwayNode, xmlDocument);

            CollectItemsAndProperties();

            IsGaped = false;

            ProfileNames = ToListCollectionView(CollectProfilesNames(roadwayNode, xmlDocument));
            // The first Design profile is preferred, then the first Existed one; if neither
            // exists, both profile properties become null.
            var existedProfile = ProfileNames.Cast<ProfileWithType>().FirstOrDefault(x=>x.Type.Equals(ProfileType.Design));
            if (existedProfile == null)
            {
                existedProfile = ProfileNames.Cast<ProfileWithType>().FirstOrDefault(x => x.Type.Equals(ProfileType.Existed));
            }
            SelectedProfileName = existedProfile;
            // ProfileName holds the same instance as SelectedProfileName; IsProfileChanged later
            // compares ProfileName against an earlier state.
            ProfileName = SelectedProfileName;
            SetIsProfileComboboxVisible();
        }

        /// <summary>
        /// Rebuilds an item from saved values; the station values and the profile list are taken as
        /// given rather than read from XML.
        /// </summary>
        public RoadwayLinkElement(string type, IList<ElementId> elementIds, IList<CrossSectionElement> crossSections, IDictionary<string, string> referenceToCrossSectionDictionary,
            CivilElementType civilElementType, ElementId selectedMaterialId,  ElementId selectedCategoryId,
            double startSta, double endSta, double absStart, double absEnd,  IList<double> allStas, ProfileWithType selectedProfileWithType, IList<ProfileWithType> profilenames)
            : base(type, elementIds,
                crossSections, referenceToCrossSectionDictionary, civilElementType, selectedMaterialId, selectedCategoryId)
        {
            // Enabled means there is at least one cross section, using the list the base
            // constructor set up; material and category are read from the items only when enabled.
            IsEnabled = GetIsEnabled();
            CollectIsSelectedFromItems();
            if (IsEnabled)
            {
                CollectMaterialFromItems();
            }

            if (IsEnabled)
            {
                CollectCategoryFromItems();
            }

            IsCategoryApplicable = CollectIsCategoryApplicableFromItems();
            IsMaterialApplicable = true;

            _startStationSta = startSta;
            _endStationSta = endSta;
            _absoluteStartSta = absStart;
            _absoluteEndSta = absEnd;
            _allStas = allStas;
            
            IsGaped = false;

            ProfileNames = ToListCollectionView(profilenames);
            // The saved profile is matched by name and type inside the new view, so ProfileName
            // refers to an object in ProfileNames, or is null when nothing matches.
            ProfileName = GetProfileNameFromList(selectedProfileWithType);
            SelectedProfileName = ProfileName;
            SetIsProfileComboboxVisible();
        }

        /// <summary>
        /// Copy constructor used by Copy(); the station values and the profile view are taken from
        /// the source, and IsGaped resets to false until the next ReLoad.
        /// </summary>
        private RoadwayLinkElement(RoadwayLinkElement source) : base(source)
        {
            if (IsEnabled)
            {
                CollectMaterialFromItems();
            }

            CollectIsSelectedFromItems();
            // In this constructor the category is collected whether or not the item is enabled.
            CollectCategoryFromItems();
            IsCategoryApplicable = CollectIsCategoryApplicableFromItems();
            IsMaterialApplicable = true;

            _startStationSta = source.StartStationSta;
            _endStationSta = source.EndStationSta;
            _absoluteStartSta = source.AbsoluteStartSta;
            _absoluteEndSta = source.AbsoluteEndSta;
            _allStas = source.AllStas;

            ProfileNames = source.ProfileNames;
            SelectedProfileName = source.SelectedProfileName;
            ProfileName = source.ProfileName;
            IsGaped = false;
            SetIsProfileComboboxVisible();
        }

        /// <summary>
        /// Builds a roadway item from another link and a given list of cross sections; the single
        /// invalid element id means no Revit element belongs to it yet.
        /// </summary>
        public RoadwayLinkElement(LinkElement roadwayLinkElement, List<CrossSectionElement> crossSectionElements)
        {
            CivilElementType = CivilElementType.Roadway;
            Type = roadwayLinkElement.Type;
            MaterialList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
            CategoryList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();
            SolidToCrossSectionNameDict = new Dictionary<string, string>();
            ElementIds = new List<ElementId>(){ElementId.InvalidElementId};
            CrossSectionElements = crossSectionElements;
            Items = crossSectionElements.Cast<ViewItem>().ToList();
            FilePath = roadwayLinkElement.FilePath;

            CollectItemsAndProperties();

            ProfileNames = roadwayLinkElement.ProfileNames;
            ProfileName = roadwayLinkElement.ProfileName;
            SelectedProfileName = roadwayLinkElement.SelectedProfileName;
            IsGaped = false;
            SetIsProfileComboboxVisible();
        }

        /// <summary>
        /// False until ReLoad, which sets it when any alignment baseline of the rebuilt roadway
        /// reports a gap.
        /// </summary>
        public bool IsGaped { get; private set; }

        /// <summary>
        /// The input is copied with ToList and grouped by the Type property, so Design and Existed
        /// profiles appear in separate groups; if the view has no group descriptions, it is
        /// returned ungrouped.
        /// </summary>
        private ListCollectionView ToListCollectionView(IList<ProfileWithType> types)
        {
            var collectionView = new ListCollectionView(types.ToList());
            var groupDescriptions = collectionView.GroupDescriptions;
            if (groupDescriptions == null) return collectionView;
            groupDescriptions.Add(new PropertyGroupDescription("Type"));
            return collectionView;
        }

        private IList<ProfileWithType> CollectProfilesNames(XmlNode roadNode, XmlDocument xmlDocument)
        {
            return IoCContainer.ResolveMain<IRoadwayStaCollector>().CollectProfileNames(roadNode, xmlDocument);
        }

        /// <summary>
        /// With stations [0, 20, 40], the absolute and current start become 0 and both ends become
        /// 40; an empty list gives 0 for all four.
        /// </summary>
        private void GetStationsSta(XmlNode node, XmlDocument xmlDocument)
        {
            _allStas = IoCContainer.ResolveMain<IRoadwayStaCollector>().CollectSta(node, xmlDocument);
            _absoluteStartSta = _allStas.FirstOrDefault();
            _startStationSta = _allStas.FirstOrDefault();
            _absoluteEndSta = _allStas.LastOrDefault();
            _endStationSta = _allStas.LastOrDefault();
        }


        /// <summary>
        /// Order matters: Items first, then IsEnabled from the cross sections, then selection;
        /// material and category are only collected when the item is enabled.
        /// </summary>
        private void CollectItemsAndProperties()
        {
            Items = CollectItems();
            IsEnabled = GetIsEnabled();
            CollectIsSelectedFromItems();
            if (IsEnabled)
            {
                CollectMaterialFromItems();
            }
            
            if (IsEnabled)
            {
                CollectCategoryFromItems();
            }
            
            IsCategoryApplicable = CollectIsCategoryApplicableFromItems();
            IsMaterialApplicable = true;
        }

        private ProfileWithType GetProfileNameFromList(ProfileWithType selectedRoadProfile)
        {
            // Matching uses AreEqualByNameAndType, so an equal profile from another list resolves
            // to the instance held in this view.
            return ProfileNames.Cast<ProfileWithType>().FirstOrDefault(x => x.AreEqualByNameAndType(selectedRoadProfile));
        }
        /// <summary>
        /// Existing elements are deleted first, and the coordinate transformer is initialised
        /// before the Roadway is built from this item, the same order CalculateBoundingBox uses.
        /// </summary>
        public override void ReLoad(Document doc)
        {
            DeleteCurrentElements(doc);
            InitTransformer(doc);
            var roadway = new Roadway(this);
            RoadwayCreationResult creationResult = IoCContainer.ResolveMain<IRoadwayCreator>().Create(doc, roadway);
            ElementIds = creationResult.ElementIds;
            SolidToCrossSectionNameDict = creationResult.SolidToCrossSectionNameDictionary;

            // Cross-section selection is checked again only after the new element ids and the
            // solid map are stored.
            CheckCrossSectionsIsSelected();
            IsVisibleInListBox = GetItemVisibility(this);
            IsGaped = roadway.Alignments.Any(x => x.AlignmentBaseLine.IsGaped());
        }

        private IList<CrossSectionElement> CollectCrossSections(XmlNode roadwayNode, XmlDocument xmlDocument)
        {
            var result = IoCContainer.ResolveMain<IRoadwayCrossSectionCollector>().Collect(roadwayNode, xmlDocument);
            return result.ToList();
        }

        private bool GetIsEnabled()
        {
            return CrossSectionElements.Any();
        }

        public override ViewItem Copy()
        {
            return new RoadwayLinkElement(this);
        }



        /// <summary>
        /// The message is posted before the elements are exploded, and the explode result is
        /// returned whether the file is then unloaded or this item is deleted.
        /// </summary>
        public override ViewResult Explode(Document doc)
        {
            var linkAction = IoCContainer.ResolveMain<ILinkFileWillBeDeletedMessage>().CheckAndPostMessage(this);

            var result = ExplodeElements(doc);

            if (linkAction.Equals(RemoveAction.Unload))
            {
                UnloadFullFile(this, doc);
            }
            else
            {
                Delete(doc);
            }
            return result;
        }

        private ViewResult ExplodeElements(Document doc)
        {
            return IoCContainer.ResolveMain<IExploder>().Explode(doc, this);
        }

        /// <summary>
        /// iniLinkElement is the earlier state to compare against; any action value not handled
        /// below throws ArgumentOutOfRangeException.
        /// </summary>
        public override void ReassignVisibility(UIApplication uiApp, LinkElement iniLinkElement)
        {
            var action = GetAction(iniLinkElement);

            switch (action)
            {
                case ReassignVisibilityAction.Delete:
                    Delete(uiApp.ActiveUIDocument.Document);
                    break;
                case ReassignVisibilityAction.DeleteCrossSections:
                    DeleteCrossSections(uiApp);
                    break;
                case ReassignVisibilityAction.Reload:
                    ReLoad(uiApp.ActiveUIDocument.Document);
                    break;
                case ReassignVisibilityAction.Nothing:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();

            }
        }

        private void DeleteCrossSections(UIApplication uiApplication)
        {
            IoCContainer.ResolveMain<ICrossSectionDeleter>().DeleteNotSelectedCrossSections(uiApplication, this);
        }

        /// <summary>
        /// Checks run in order: a deselected roadway is deleted, a changed station range or profile
        /// triggers a reload, and then the cross-section selection changes decide. Example: one
        /// section going from true to false gives DeleteCrossSections, but one going from false to
        /// true gives Reload. A null (mixed) IsSelected on the roadway does not count as
        /// deselected.
        /// </summary>
        private ReassignVisibilityAction GetAction(LinkElement iniLinkElement)
        {
            if (IsSelected is not null && !(bool)IsSelected)
                return ReassignVisibilityAction.Delete;
            if (IsStaVisibilityChanged(iniLinkElement))
                return ReassignVisibilityAction.Reload;
            if (IsProfileChanged(iniLinkElement))
                return ReassignVisibilityAction.Reload;

            var iniCrossSectionElements = iniLinkElement.CrossSectionElements;
            var changedCrossSections = GetChangedCrossSections(iniCrossSectionElements);

            if (!changedCrossSections.Any())
                return ReassignVisibilityAction.Nothing;
            if (!CheckAreOnlyDeletingCrossSections(changedCrossSections))
                return ReassignVisibilityAction.Reload;

            return ReassignVisibilityAction.DeleteCrossSections;
        }

        private bool IsProfileChanged(LinkElement iniLinkElement)
        {
            // The static Equals handles nulls on either side and otherwise uses ProfileWithType's
            // Equals, which is reference equality unless that type overrides it.
            return !Equals(ProfileName, iniLinkElement.ProfileName);
        }

        private bool IsStaVisibilityChanged(LinkElement iniLinkElement)
        {
            // Uses a 0.00001 tolerance, so a start moving from 100.0 to 100.000005 is not a
            // change, while one moving to 100.0001 is.
            return
                Math.Abs(StartStationSta - iniLinkElement.StartStationSta) > 0.00001 ||
                Math.Abs(EndStationSta - iniLinkElement.EndStationSta) > 0.00001
                ;
        }

        private bool CheckAreOnlyDeletingCrossSections(IList<CrossSectionElement> changedCrossSections)
        {
            // A changed section whose IsSelected is null is not a plain deletion, so it leads to
            // Reload.
            return changedCrossSections.All(x => x.IsSelected is not null && !(bool)x.IsSelected);
        }

        /// <summary>
        /// Sections are paired with the earlier list by CivilElementType and Type, using the first
        /// match; sections without a match are skipped, and a pair where both selections are null
        /// counts as unchanged.
        /// </summary>
        private IList<CrossSectionElement> GetChangedCrossSections(IList<CrossSectionElement> iniCrossSections)
        {
            var changedItems = new List<CrossSectionElement>();

            foreach (var crossSection in CrossSectionElements)
            {
                var selectedElementEquivalent = iniCrossSections
                    .FirstOrDefault(x => x.CivilElementType.Equals(crossSection.CivilElementType) && x.Type.Equals(crossSection.Type));

                if (selectedElementEquivalent is null)
                    continue;
                if (!selectedElementEquivalent.IsSelected.Equals(crossSection.IsSelected))
                {
                    changedItems.Add(crossSection);
                }
            }

            return changedItems;
        }


        /// <summary>
        /// Only the field changes; no Revit geometry is touched until a later ReLoad, which
        /// ReassignVisibility triggers when the station range differs.
        /// </summary>
        public void SetStartSta(double start)
        {
            _startStationSta = start;
        }

        public void SetEndSta(double end)
        {
            _endStationSta = end;
        }

        public void SetAbsoluteStartSta(double value)
        {
            _absoluteStartSta = value;
        }

        public void SetAbsoluteEndSta(double value)
        {
            _absoluteEndSta = value;
        }

        public void SetAllStas(IList<double> newStas)
        {
            _allStas = newStas;
        }

        /// <summary>
        /// Initialises the transformer in project internal coordinates and measures a Roadway built
        /// from this item without creating Revit elements.
        /// </summary>
        public override BoundingBoxXYZ CalculateBoundingBox(Document doc)
        {
            IoCContainer.ResolveMain<IXmlCoordinateTransformer>()
                .Init(doc, CoordinateSystem.ProjectInternal, FilePath, null);
            var roadway = new Roadway(this);
            return roadway.GetBoundingBox();
        }
    }
}
