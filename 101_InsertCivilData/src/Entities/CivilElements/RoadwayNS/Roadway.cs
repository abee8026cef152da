/*
 * Builds a roadway from a link element by loading the linked XML file and finding the road node
 * that matches the link's Type. It then builds an Alignment for each matching alignment element,
 * limited to the link's start and end stations. From the selections on the link's cross section
 * elements it also derives the topography material, the display name, and flags for whether solid
 * or topography parts are needed. After construction, PreviewShow draws every station's cross
 * sections and GetBoundingBox unites the alignments' boxes.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.CrossSectionDuplicateRemoverNS;
using InsertCivilData.Entities.IdCounterNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.IoC;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;

namespace InsertCivilData.Entities.CivilElements.RoadwayNS
{
    internal class Roadway
    {
        private IXmlNodeValuesExtractor _xmlNodeValuesExtractor;

        /// <summary>
        /// Any early return leaves IsValid false and Alignments, Type and Name unset. ProfileName
        /// must be assigned before CollectAlignments because every Alignment is built with it.
        /// </summary>
        public Roadway(RoadwayLinkElement linkElement)
        {
            InitVariables();
            var roadNode = GetRoadNode(linkElement);
            if (roadNode == null)
                return;
            StartSta = linkElement.StartStationSta;
            EndSta = linkElement.EndStationSta;
            if (!CheckStas())
                return;
            Type = _xmlNodeValuesExtractor.GetStringAttributeByName(roadNode, f.S.A.ie(1106704360));
            TopoMaterialId = GetTopoMaterialId(linkElement);
            ProfileName = linkElement.ProfileName.Name;
            Alignments = CollectAlignments(roadNode, linkElement);
            Name = GetName(linkElement);
            IsSolidPartNeedTobCreated = GetIsSolidPartNeedToBeCreated(linkElement);
            IsTopoPartNeedToBeCreated = GetIsTopoPartNeedToBeCreated(linkElement);
            IsValid = Alignments.Any(x => x.IsValid);
        }

        private bool CheckStas()
        {
            // The range must be longer than 1e-10: StartSta 10 with EndSta 10 fails, while EndSta
            // 10.5 passes.
            return EndSta > StartSta + 1e-10;
        }
        /// <summary>
        /// True when any topography-in-roadway element has a selected part; an empty element list
        /// gives false.
        /// </summary>
        private bool GetIsTopoPartNeedToBeCreated(RoadwayLinkElement roadwayLinkElement)
        {
            return roadwayLinkElement.CrossSectionElements
                .Where(x => x.CivilElementType.Equals(CivilElementType.TopographyInRoadway))
                .Any(x => x.IsAnyPartSelected());
        }

        private bool GetIsSolidPartNeedToBeCreated(RoadwayLinkElement roadwayLinkElement)
        {
            return roadwayLinkElement.CrossSectionElements
                .Where(x => x.CivilElementType.Equals(CivilElementType.CrossSection))
                .Any(x => x.IsAnyPartSelected());
        }

        private string GetName(RoadwayLinkElement linkElement)
        {
            // The link's name is used only for a single comment status; every other status gives
            // an empty name.
            if (linkElement.CommentStatus == CommentStatus.Single)
                return linkElement.Name;
            return string.Empty;
        }

        private ElementId GetTopoMaterialId(RoadwayLinkElement linkElement)
        {
            // Takes the material of the first topography element; a missing element or material
            // falls back to InvalidElementId.
            return linkElement.CrossSectionElements
                .FirstOrDefault(x => x.CivilElementType.Equals(CivilElementType.TopographyInRoadway))?.Material?.Id
                ?? ElementId.InvalidElementId;
        }

        /// <summary>
        /// The XML file is loaded again here, separately from GetRoadNode. Alignment elements two
        /// levels below the root's children are kept when the attribute also used for Type equals
        /// the road node's alignment name. Only valid Alignments are returned, so the list may be
        /// empty.
        /// </summary>
        private IList<Alignment> CollectAlignments(XmlNode roadNode, RoadwayLinkElement linkElement)
        {
            var alignmentNames = GetAlignmentNames(roadNode);

            var xmlDoc = GetXmlDoc(linkElement.FilePath);
            if (xmlDoc == null)
                return new List<Alignment>();
            var roadAlignmentGroupsNodes = xmlDoc.DocumentElement?.ChildNodes;
            if (roadAlignmentGroupsNodes == null)
                return new List<Alignment>();
            return _xmlNodeValuesExtractor.GetChildNodesByName(roadAlignmentGroupsNodes, f.S.A.ie(1106702797))
                .SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, f.S.A.ie(1106702771)))
                .Where(x => alignmentNames.Any(s => _xmlNodeValuesExtractor.GetStringAttributeByName(x, f.S.A.ie(1106704360)).Equals(s)))
                .Select(s =>
                    new Alignment(s, linkElement.CrossSectionElements, StartSta, EndSta, ProfileName))
                .Where(x => x.IsValid)
                .ToList();
        }

        private XmlNode GetRoadNode(LinkElement linkElement)
        {
            var xmlDoc = GetXmlDoc(linkElement.FilePath);
            if (xmlDoc == null)
                return null;
            return GetRoadNodeFromDocumentByType(xmlDoc, linkElement.Type);
        }

        /// <summary>
        /// Looks for the first road node under the root's RoadAlignmentGroups children whose Type
        /// attribute equals type; returns null when none matches.
        /// </summary>
        private XmlNode GetRoadNodeFromDocumentByType(XmlDocument xmlDocument, string type)
        {
            var firstStationDataNode = xmlDocument.DocumentElement?.ChildNodes;
            var roadNodes = _xmlNodeValuesExtractor.GetChildNodesByName(firstStationDataNode, "RoadAlignmentGroups");
            var listOfListOfNodes = roadNodes.SelectMany(s => _xmlNodeValuesExtractor.GetChildNodesByName(s, f.S.A.ie(1106702787)));
            return listOfListOfNodes.FirstOrDefault(x => _xmlNodeValuesExtractor.GetStringAttributeByName(x, f.S.A.ie(1106704360)).Equals(type));
        }

        /// <summary>
        /// Init on the shared id counter runs every time a Roadway is constructed, before any
        /// Alignment is built.
        /// </summary>
        private void InitVariables()
        {
            _xmlNodeValuesExtractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
            IoCContainer.ResolveMain<IIdCounter>().Init();
        }

        /// <summary>
        /// Returns null for a blank path and for any exception during loading, so an unreadable or
        /// malformed file yields no roadway.
        /// </summary>
        private XmlDocument GetXmlDoc(string path)
        {
            if (string.IsNullOrWhiteSpace(path))
                return null;
            var result = new XmlDocument();
            try
            {
                result.Load(path);
                return result;
            }
            catch
            {
                return null;
            }
        }

        private IList<string> GetAlignmentNames(XmlNode roadNode)
        {
            return new List<string>() { _xmlNodeValuesExtractor.GetStringAttributeByName(roadNode, "AlignmentName") };
        }

        public void PreviewShow(Document doc)
        {
            // Shows every cross section, including those left out of solid creation. Alignments
            // must be set, which needs the constructor to have reached CollectAlignments.
            foreach (var item in Alignments.SelectMany(s => s.Stations.SelectMany(x => x.FullCrossSections)).ToList())
            {
                item.Show(doc);
            }
        }

        public BoundingBoxXYZ GetBoundingBox()
        {
            if (!IsValid)
                return null;
            var boundingBoxes = Alignments.Select(s => s.CalculateBoundingBoxWithCrossSections()).Where(x => x != null).ToList();
            return UniteBoundingBoxes(boundingBoxes);
        }

        /// <summary>
        /// Takes the component-wise min and max over all boxes: (0,0,0)-(1,1,1) and
        /// (-2,0.5,0)-(0.5,3,2) unite to (-2,0,0)-(1,3,2). An empty list gives null.
        /// </summary>
        private BoundingBoxXYZ UniteBoundingBoxes(List<BoundingBoxXYZ> boundingBoxes)
        {
            if (!boundingBoxes.Any())
                return null;
            var minPoints = boundingBoxes.Select(s => s.Min).ToList();
            var maxPoints = boundingBoxes.Select(s => s.Max).ToList();
            var minX = minPoints.Min(s => s.X);
            var minY = minPoints.Min(s => s.Y);
            var minZ = minPoints.Min(s => s.Z);
            var maxX = maxPoints.Max(s => s.X);
            var maxY = maxPoints.Max(s => s.Y);
            var maxZ = maxPoints.Max(s => s.Z);
            var minXYZ = new XYZ(minX, minY, minZ);
            var maxXYZ = new XYZ(maxX, maxY, maxZ);
            return new BoundingBoxXYZ() { Min = minXYZ, Max = maxXYZ };
        }

        public string Type { get; }
        public string Name { get; }
        public IList<Alignment> Alignments { get; }
        public ElementId TopoMaterialId { get; set; }
        public bool IsValid { get; }
        public bool IsSolidPartNeedTobCreated { get; }
        public bool IsTopoPartNeedToBeCreated { get; }
        public double StartSta { get; private set; }
        public double EndSta { get; private set; }
        public string ProfileName { get; set; }
    }
}
