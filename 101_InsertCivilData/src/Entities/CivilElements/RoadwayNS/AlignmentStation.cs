/*
 * Builds one station of a baseline alignment from an XML station node. It reads the station's name
 * and station value, places it on the baseline, and derives tangent and normal directions. It then
 * turns the station's CrossSectionData children into cross sections and filters them, through the
 * duplicate remover and merger services from the IoC container, into the set used for solids.
 * Construction can stop early at several points, so IsValid and which lists are set tell callers
 * how far it got.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.CrossSectionDuplicateRemoverNS;
using InsertCivilData.Entities.CrossSectionMergerNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.IoC;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;

namespace InsertCivilData.Entities.CivilElements.RoadwayNS
{

    internal class AlignmentStation
    {
        private IXmlCoordinateTransformer _xmlCoordinateTransformer;
        private IXmlNodeValuesExtractor _xmlNodeValuesExtractor;

        /// <summary>
        /// InitVariables must run first because GetName and GetSta use the extractor it resolves. A
        /// missing Station value leaves IsValid false and both lists null. With readAllData false,
        /// the station is valid but only Name and Sta are read. A station outside the range, or
        /// with no baseline point, is valid with empty lists. A null tangent leaves IsValid false.
        /// Otherwise the station is valid only if some solid-creation cross section is valid.
        /// </summary>
        public AlignmentStation(XmlNode stationNode, AlignmentBaseLine baselineAlignment, IList<CrossSectionElement> crossSectionsElements, double startSta, double endSta, bool readAllData = true)
        {
            StationNode = stationNode;
            InitVariables();
            Name = GetName(stationNode);
            Sta = GetSta(stationNode);
            if (!Sta.HasValue)
                return;
            if (!readAllData)
            {
                IsValid = true;
                return;
            }

            if (!CheckIsStaVisible(startSta, endSta))
            {
                SetAsInvisible();
                return;
            }
            StaPoint = baselineAlignment.GetStaPoint(Sta.Value);
            if (StaPoint == null)
            {
                SetAsInvisible();
                return;
            }
            TangentDirection = GetTangentDirection(baselineAlignment);
            if (TangentDirection == null)
                return;

            NormalDirection = GetNormalDirection();
            FullCrossSections = CollectCrossSections(stationNode, crossSectionsElements);
            CrossSectionsForSolidCreation = GetCrossSectionsFroSolidCreation();
            IsValid = CrossSectionsForSolidCreation.Any(x => x.IsValid);
        }

        private void SetAsInvisible()
        {
            IsValid = true;
            FullCrossSections = new List<RoadwayCrossSection>();
            CrossSectionsForSolidCreation = new List<RoadwayCrossSection>();
        }

        private bool CheckIsStaVisible(double startSta, double endSta)
        {
            // The 1e-10 tolerance makes both ends inclusive against rounding, so with startSta 0
            // and endSta 100 a station at exactly 100 is still visible.
            return (Sta > startSta - 1e-10) && (Sta < endSta + 1e-10);
        }

        /// <summary>
        /// Only valid sections are deduplicated and merged. A merged section is kept if it is
        /// selected, or if it is closed by none of geometry, node attribute or node points. Flat
        /// closed sections are then appended from the full list whether valid or not.
        /// </summary>
        private IList<RoadwayCrossSection> GetCrossSectionsFroSolidCreation()
        {
            var result1 = FullCrossSections.Where(x => x.IsValid).ToList();
            var result2 = IoCContainer.ResolveMain<ICrossSectionDuplicateRemover>().RemoveDuplicated(result1);
            var result3 = IoCContainer.ResolveMain<ICrossSectionMerger>().Merge(result2)
                .Where(x => x.IsSelected || (!x.IsClosedFromGeometry && !x.IsClosedFromNodeAttribute && !x.IsClosedFromNodePoints)).ToList();
            var result4 = FullCrossSections.Where(x => x.IsFlatClosedSection).ToList();
            return result3.Concat(result4).ToList();
        }

        private XYZ GetTangentDirection(AlignmentBaseLine alignmentBaseLine)
        {
            if (Sta != null)
                return alignmentBaseLine.GetTangentDirection(Sta.Value);
            return null;
        }

        /// <summary>
        /// Gives the horizontal normal as tangent × Z, normalized: a tangent of (1,0,0) gives
        /// (0,-1,0), the right-hand side when facing along the tangent.
        /// </summary>
        private XYZ GetNormalDirection()
        {
            return TangentDirection.CrossProduct(XYZ.BasisZ).Normalize();
        }

        private void InitVariables()
        {
            IsValid = false;
            _xmlCoordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            _xmlNodeValuesExtractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
        }

        private string GetName(XmlNode stationNode)
        {
            return _xmlNodeValuesExtractor.GetStringAttributeByName(stationNode, "Name");
        }

        private double? GetSta(XmlNode stationNode)
        {
            // Null here means no Station attribute, which ends the constructor; otherwise the raw
            // value is passed through the transformer's ConvertValue.
            var head = _xmlNodeValuesExtractor.GetDoubleAttributeByName(stationNode, "Station");
            if (head == null) return null;
            return _xmlCoordinateTransformer.ConvertValue(head.Value);
        }

        private IList<RoadwayCrossSection> CollectCrossSections(XmlNode stationNode, IList<CrossSectionElement> crossSectionsElements)
        {
            return _xmlNodeValuesExtractor.GetChildNodesByName(stationNode, "CrossSectionData")
                .Select(s => new RoadwayCrossSection(s, this, crossSectionsElements)).ToList();
        }

        /// <summary>
        /// The null fallback covers stations whose constructor returned before the solid-creation
        /// list was set. The number goes only to the solid-creation sections, not to
        /// FullCrossSections.
        /// </summary>
        public void SetStationNumber(int index)
        {
            StationNumber = index;
            foreach (var crossSection in CrossSectionsForSolidCreation ?? new List<RoadwayCrossSection>())
            {
                crossSection.SetStaionNumber(index);
            }
        }
        public XmlNode StationNode { get; }
        public IList<RoadwayCrossSection> FullCrossSections { get; private set; }
        public IList<RoadwayCrossSection> CrossSectionsForSolidCreation { get; private set; }
        public string Name { get; }
        public double? Sta { get; }
        public bool IsValid { get; private set; }
        public XYZ StaPoint { get; }
        public int StationNumber { get; private set; }
        public XYZ TangentDirection { get; }
        public XYZ NormalDirection { get; }

    }
}
