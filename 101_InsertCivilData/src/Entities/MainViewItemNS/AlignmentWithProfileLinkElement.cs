/*
 * A link element that pairs one alignment with one profile from a civil XML file and keeps a
 * matching Revit alignment element in step with it. ReLoad reads the file at FilePath and finds
 * the road whose name equals AlignmentName. It then builds an Alignment for the profile and
 * updates the existing Revit element by its guid, or creates a new one. Before either step the
 * data is moved by the inverse of the project location transform. When the file or road cannot be
 * found, the current elements are deleted instead. ReassignVisibility compares selection against
 * an earlier copy to choose between deleting and reloading.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Entities.RevitAlignmentCreator;
using InsertCivilData.Entities.RoadwayStaCollectorNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.IoC;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace InsertCivilData.Entities.MainViewItemNS
{
    internal class AlignmentWithProfileLinkElement : LinkElement
    {
        /// <summary>
        /// Builds the item from XML nodes. Type joins both names, e.g. alignment "A1" with profile
        /// "P1" gives "A1 - P1". The item starts enabled and selected.
        /// </summary>
        public AlignmentWithProfileLinkElement(
                                XmlNode roadwayNode, 
                                XmlDocument xmlDocument, 
                                CivilElementType civilElementType,
                                XmlNode profileNode)
                                : base(roadwayNode,  xmlDocument, civilElementType)
        {
            Items            = new List<ViewItem>();
            AlignmentName    = GetNameFromNode(roadwayNode);
            ProfileName      = GetProfileWithTypeFromNode(profileNode);
            SelectedProfileName = ProfileName;
            Type             = AlignmentName + " - " + ProfileName.Name;
            IsMaterialApplicable = false;
            IsEnabled        = true;
            IsSelected       = true;
            CrossSectionElements = new List<CrossSectionElement>();
            
            _xmlNodeValuesExtractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
            _revitAlignmentCreator = IoCContainer.ResolveMain<IRevitAlignmentCreator>();
        }

        
        /// <summary>
        /// Builds the item from stored values without XML nodes; the profile is rebuilt from its
        /// name-with-type string.
        /// </summary>
        public AlignmentWithProfileLinkElement(
                                    string alignmentName, 
                                    string profileNameWitType, 
                                    IList<ElementId> elementIds, 
                                    bool? isSelected)
            : base(null, null, CivilElementType.AlignmentWithProfile)
        {
            Items            = new List<ViewItem>();
            AlignmentName    = alignmentName;
            ProfileName      = new ProfileWithType(profileNameWitType);
            SelectedProfileName = ProfileName;
            Type             = AlignmentName + " - " + ProfileName.Name;
            IsEnabled        = true;
            CrossSectionElements = new List<CrossSectionElement>();

            _xmlNodeValuesExtractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
            _revitAlignmentCreator = IoCContainer.ResolveMain<IRevitAlignmentCreator>();
            
            // ElementIds must be assigned before GetIsSelected, which reads it whenever the status
            // is not UnLoaded.
            ElementIds = elementIds;
            IsSelected = GetIsSelected(isSelected);
        }

        /// <summary>
        /// Copies names, selection and both services from the source, and turns category and
        /// material editing off.
        /// </summary>
        private AlignmentWithProfileLinkElement(AlignmentWithProfileLinkElement source) : base(source)
        {
            
            IsSelected      = source.IsSelected;
            IsCategoryApplicable = false;
            IsMaterialApplicable = false;


            ProfileName = source.ProfileName;
            SelectedProfileName = source.SelectedProfileName;
            AlignmentName = source.AlignmentName;
            _xmlNodeValuesExtractor = source._xmlNodeValuesExtractor;
            _revitAlignmentCreator = source._revitAlignmentCreator;
            
        }
        public string AlignmentName { get; }
        

        /// <summary>
        /// A profile node whose tag equals HorizAlignTag gives ProfileView, and any other tag gives
        /// ProfileViewFull. A node without a name gives null.
        /// </summary>
        private ProfileWithType GetProfileWithTypeFromNode(XmlNode profileNode)
        {
            var name = GetNameFromNode(profileNode);
            if (name == null)
                return null;

            var type = profileNode.Name.Equals(Data.HorizAlignTag)
                ? ProfileType.ProfileView
                : ProfileType.ProfileViewFull;
            return new ProfileWithType(name, type);
        }

        /// <summary>
        /// An unloaded element keeps the stored selection value. Otherwise it is selected when any
        /// of its ids passes IsValidId.
        /// </summary>
        private bool? GetIsSelected(bool? isSelected)
        {
            return Status.Equals(Status.UnLoaded)
                ? isSelected
                : ElementIds.Any(IsValidId);
        }

        /// <summary>
        /// The transformer is initialised first, then the alignment is read. A missing file or road
        /// deletes the current elements and stops here. Afterwards IsSelected is true only when
        /// every id differs from InvalidElementId.
        /// </summary>
        public override void ReLoad(Document doc)
        {
            InitTransformer(doc);
            var alignment = CreateAlignment();
            if (alignment == null)
            {
                DeleteCurrentElements(doc);
                return;
            }
            
            if (IsCurrentElementExist(doc))
            {
                RebuildElement(doc, alignment);
            }
            else
            {
                CreateNewElement(doc, alignment);
            }
            
            IsSelected = ElementIds.All(x => !x.Equals(ElementId.InvalidElementId));
        }

        /// <summary>
        /// The new element's id replaces the whole ElementIds list with a single entry.
        /// </summary>
        private void CreateNewElement(Document doc, Alignment alignment)
        {
            var json = new RootJson(alignment);
            json.CoreComponent.name = Type;
            TransformRootJson(doc, json);
            var alignmentId = _revitAlignmentCreator.CreateAlignmentFromRootJson(doc, json);
            
            ElementIds = new List<ElementId>{alignmentId};
        }

        /// <summary>
        /// Applies the inverse of the active project location's total transform to the JSON before
        /// it reaches the alignment creator.
        /// </summary>
        private void TransformRootJson(Document doc, RootJson rootJson)
        {
            var transform = doc.ActiveProjectLocation.GetTotalTransform().Inverse;
            rootJson.Transform(transform);
        }

        /// <summary>
        /// The guid read from the first current element tells Update which existing Revit alignment
        /// to change.
        /// </summary>
        private void RebuildElement(Document doc, Alignment alignment)
        {
            var json = new RootJson(alignment);
            json.CoreComponent.name = Type;
            json.CoreComponent.guid = _revitAlignmentCreator.GetGuid(doc, ElementIds.FirstOrDefault());
            TransformRootJson(doc, json);
            _revitAlignmentCreator.Update(doc, json);
        }

        /// <summary>
        /// Only the first id is checked. No ids, an id that doesn't resolve to an element, or an
        /// invalid element all give false.
        /// </summary>
        private bool IsCurrentElementExist(Document doc)
        {
            var element = ElementIds.FirstOrDefault();
            return element ==null ? false : doc.GetElement(element)?.IsValidObject ?? false;
        }

        private Alignment CreateAlignment()
        {
            var xmlDoc = GetXmlDoc(FilePath);
            return xmlDoc == null ? null : GetAlignment(xmlDoc);
        }

        /// <summary>
        /// Searches the children named AllRoadsTag, then their RoadTag children, and takes the
        /// first whose name attribute equals AlignmentName exactly. The profile is then picked by
        /// ProfileName.Name.
        /// </summary>
        private Alignment GetAlignment(XmlDocument xmlDoc)
        {
            var childNodes = xmlDoc.DocumentElement?.ChildNodes;
            if (childNodes == null)
                return null;
            var roadwayNode = _xmlNodeValuesExtractor
                                .GetChildNodesByName(childNodes, Data.AllRoadsTag)
                                .SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, Data.RoadTag))
                                .FirstOrDefault(x => _xmlNodeValuesExtractor.GetStringAttributeByName(x, Data.NameTag).Equals(AlignmentName));

            if (roadwayNode == null)
                return null;

            return new Alignment(roadwayNode, ProfileName.Name, false);
        }

        /// <summary>
        /// A blank path returns null without touching the file system. With XmlResolver set to
        /// null, no external resources are resolved while loading. Any load exception also gives
        /// null, which ReLoad treats as a missing alignment and answers by deleting the current
        /// elements.
        /// </summary>
        private XmlDocument GetXmlDoc(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;

            var xmlDoc = new XmlDocument { XmlResolver = null };
            try
            {
                xmlDoc.Load(path);
                return xmlDoc;
            }
            catch 
            {
                return null;
            }
        }

        private readonly IXmlNodeValuesExtractor _xmlNodeValuesExtractor;
        private readonly IRevitAlignmentCreator _revitAlignmentCreator;

        /// <summary>
        /// Compares the earlier copy's selection with the current one. A change from true to false
        /// deletes the element, and a change from false to true reloads it. Any change involving
        /// null matches no case and does nothing, e.g. ini null and current true.
        /// </summary>
        public override void ReassignVisibility(UIApplication uiApp, LinkElement iniLinkElement)
        {
            var isIniSelected = iniLinkElement.IsSelected;
            var isCurrentSelected = IsSelected;
            
            if (isIniSelected.Equals(isCurrentSelected))
                return;
            switch (isIniSelected)
            {
                case true when IsSelected is true:
                    return;
                case true when IsSelected is false:
                    Delete(uiApp.ActiveUIDocument.Document);
                    return;
            }

            switch (isIniSelected)
            {
                case false when IsSelected is false:
                    return;
                case false when IsSelected is true:
                    ReLoad(uiApp.ActiveUIDocument.Document);
                    break;
            }
        }

        /// <summary>
        /// The private copy constructor shares the profile and services of this instance.
        /// </summary>
        public override ViewItem Copy()
        {
            return new AlignmentWithProfileLinkElement(this);
        }

        /// <summary>
        /// Initialises the transformer with ProjectInternal coordinates for FilePath, then rereads
        /// the file. The box leaves out cross sections. It is null when the file or road cannot be
        /// found.
        /// </summary>
        public override BoundingBoxXYZ CalculateBoundingBox(Document doc)
        {
            IoCContainer
                .ResolveMain<IXmlCoordinateTransformer>()
                .Init(doc, CoordinateSystem.ProjectInternal, FilePath, null);
            var alignment = CreateAlignment();
            return alignment == null ? null : alignment.CalculateBoundingBoxWithoutCrossSections();
        }
    }
}
