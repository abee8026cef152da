/*
 * Reads station values and profile names from an XML document for one road node. Both public
 * methods take the road's "name" attribute and keep only the "Line" nodes (found under "Alignment"
 * nodes through the extractor) whose "name" equals it. They then gather data from those lines.
 * CollectSta first initializes the shared coordinate transformer for the Revit document in shared
 * coordinates, so every station passes through its ConvertValue. CollectProfileNames never touches
 * the transformer.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.RoadwayStaCollectorNS
{
    internal class RoadwayStaCollector : IRoadwayStaCollector
    {
        private readonly Entities.XmlNodeValuesExtractorNS.IXmlNodeValuesExtractor _extractor;
        private readonly Entities.XmlCoordinateTransformerNS.IXmlCoordinateTransformer _coordinateTransformer;
        private readonly Entities.MainRevitEntitiesNS.IMainRevitEntities _mainRevitEntities;

        public RoadwayStaCollector(
            Entities.XmlNodeValuesExtractorNS.IXmlNodeValuesExtractor extractor,
            Entities.XmlCoordinateTransformerNS.IXmlCoordinateTransformer coordinateTransformer,
            Entities.MainRevitEntitiesNS.IMainRevitEntities mainRevitEntities)
        {
            _extractor = extractor;
            _coordinateTransformer = coordinateTransformer;
            _mainRevitEntities = mainRevitEntities;
        }

        public IList<double> CollectSta(XmlNode roadNode, XmlDocument xmlDoc)
        {
            // Init has to run before the query below, because CollectStaFromAlignment converts
            // each station through this same transformer instance.
            _coordinateTransformer.Init(_mainRevitEntities.Document, Common.CoordinateSystem.Shared, xmlDoc, null);
            IList<string> alignmentNames = GetAlignmentNames(roadNode);
            XmlNodeList? root = xmlDoc.DocumentElement?.ChildNodes;
            // A document without a root element gives an empty list instead of an exception from
            // the extractor.
            if (root == null)
                return new List<double>();
            // Stations from all matching lines are merged. Values that Common.DoubleComparer
            // treats as equal at tolerance 1e-05 collapse into one, and OrderBy then sorts the
            // rest ascending.
            return _extractor.GetChildNodesByName(root, "Alignment")
                .SelectMany(s => _extractor.GetChildNodesByName(s, "Line"))
                .Where(x => alignmentNames.Any(s => _extractor.GetStringAttributeByName(x, "name").Equals(s)))
                .SelectMany(CollectStaFromAlignment)
                .Distinct(new Common.DoubleComparer(1e-05))
                .OrderBy(x => x)
                .ToList();
        }

        /// <summary>
        /// Profile names are neither deduplicated nor sorted, so a name found under two matching
        /// lines appears twice.
        /// </summary>
        public IList<ProfileWithType> CollectProfileNames(XmlNode roadNode, XmlDocument xmlDoc)
        {
            IList<string> alignmentNames = GetAlignmentNames(roadNode);
            XmlNodeList? root = xmlDoc.DocumentElement?.ChildNodes;
            if (root == null)
                return new List<ProfileWithType>();
            return _extractor.GetChildNodesByName(root, "Alignment")
                .SelectMany(s => _extractor.GetChildNodesByName(s, "Line"))
                .Where(x => alignmentNames.Any(s => _extractor.GetStringAttributeByName(x, "name").Equals(s)))
                .SelectMany(CollectProfilesFromAlignment)
                .ToList();
        }

        /// <summary>
        /// Only the first "Profiles" child is read, and a line without one contributes nothing.
        /// Entries from "ProfProps" become Design profiles and are listed before the "Profile"
        /// entries, which become Existed.
        /// </summary>
        private IList<ProfileWithType> CollectProfilesFromAlignment(XmlNode alignmentNode)
        {
            XmlNode? profilesNode = _extractor.GetChildNodesByName(alignmentNode, "Profiles").FirstOrDefault();
            if (profilesNode == null)
                return new List<ProfileWithType>();
            List<ProfileWithType> existedProfiles = _extractor.GetChildNodesByName(profilesNode, "Profile")
                .Select(x => new ProfileWithType(_extractor.GetStringAttributeByName(x, "name"),
                    Common.ProfileType.Existed))
                .ToList();
            return _extractor.GetChildNodesByName(profilesNode, "ProfProps")
                .Select(x => new ProfileWithType(_extractor.GetStringAttributeByName(x, "name"),
                    Common.ProfileType.Design))
                .ToList()
                .Concat(existedProfiles)
                .ToList();
        }

        /// <summary>
        /// Each "sta" attribute of a "PntSFS" node under "Coordinates" is read as a double. Nodes
        /// where the extractor returns null are dropped, and the remaining values are converted by
        /// the transformer initialized in CollectSta.
        /// </summary>
        private IEnumerable<double> CollectStaFromAlignment(XmlNode alignmentNode) => _extractor
            .GetChildNodesByName(alignmentNode, "Coordinates")
            .SelectMany(s => _extractor.GetChildNodesByName(s, "PntSFS"))
            .Select(s => _extractor.GetDoubleAttributeByName(s, "sta"))
            .Where(x => x.HasValue)
            .Select(s => s!.Value)
            .Select(_coordinateTransformer.ConvertValue);

        /// <summary>
        /// The filter compares against a list, so the single road name is wrapped in a one-item
        /// list.
        /// </summary>
        private IList<string> GetAlignmentNames(XmlNode roadNode) =>
            new List<string>()
            {
                _extractor.GetStringAttributeByName(roadNode, "name")
            };
    }
}
