using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.DirectShapeCreatorNS;
using InsertCivilData.Entities.MainViewItemNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.CivilElements.RoadwayNS
{
    /// <summary>
    /// One outline of a station read from a CrossSectionData node: its name, side and closed flag
    /// are attributes, each child node is one point (offset and elevation, read as the transformer
    /// reads cross-section points) placed across the station along its normal. The outline is the
    /// chain of lines through the points; a closed node gets its closing line.
    /// </summary>
    internal class RoadwayCrossSection
    {
        private const double Tolerance = 0.00001;

        public RoadwayCrossSection(XmlNode crossSectionNode, AlignmentStation station, IList<CrossSectionElement> crossSectionsElements)
        {
            var extractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
            Station = station;
            StationNumber = station.StationNumber;
            Name = extractor.GetStringAttributeByName(crossSectionNode, LandXmlAttributeNames.Name);
            Side = SideEnumExtension.GetSideFromString(extractor.GetStringAttributeByName(crossSectionNode, "Side"));
            IsClosedFromNodeAttribute = extractor.GetBoolAttributeByName(crossSectionNode, LandXmlAttributeNames.Closed);
            CrossSectionWithMaterial = crossSectionsElements?.FirstOrDefault(x =>
                x.CivilElementType.Equals(CivilElementType.CrossSection) && x.Name == Name);
            IsSelected = CrossSectionWithMaterial?.IsAnyPartSelected() ?? false;

            var points = GetPoints(crossSectionNode);
            IsClosedFromNodePoints = points.Count > 2 && points.First().DistanceTo(points.Last()) < Tolerance;
            var distinctPoints = RemoveRepeatedPoints(points);
            var isClosed = IsClosedFromNodeAttribute || IsClosedFromNodePoints;
            // A closed outline whose points all lie on one line encloses nothing: it stays an open
            // chain of its points.
            IsFlatClosedSection = isClosed && distinctPoints.Count > 1 && IsOnOneLine(distinctPoints);
            SetCurves(CreateLines(distinctPoints, isClosed && !IsFlatClosedSection));
            if (IsFlatClosedSection)
                IsValid = false;
        }

        /// <summary>
        /// An outline joined from others (see CrossSectionMerger): it has no node, name or material.
        /// </summary>
        public RoadwayCrossSection(IList<Curve> curves, Side side, AlignmentStation station)
        {
            Station = station;
            StationNumber = station?.StationNumber ?? 0;
            Side = side;
            SetCurves(curves);
        }

        private void SetCurves(IList<Curve> curves)
        {
            IsValid = false;
            if (curves == null || !curves.Any())
                return;
            try
            {
                CurveLoop = CurveLoop.Create(curves);
            }
            catch
            {
                return;
            }
            IsClosedFromGeometry = curves.Count > 1 && !CurveLoop.IsOpen();
            var vertices = curves.Select(s => s.GetEndPoint(0)).Append(curves.Last().GetEndPoint(1)).ToList();
            Center = new XYZ(vertices.Average(s => s.X), vertices.Average(s => s.Y), vertices.Average(s => s.Z));
            IsValid = true;
        }

        private IList<XYZ> GetPoints(XmlNode crossSectionNode)
        {
            var transformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            var result = new List<XYZ>();
            if (Station?.StaPoint == null || Station.NormalDirection == null)
                return result;
            foreach (var pointNode in crossSectionNode.ChildNodes.OfType<XmlElement>())
            {
                XYZ local;
                try
                {
                    local = transformer.GetCrossSectCoord(pointNode);
                }
                catch
                {
                    continue;
                }
                if (local == null)
                    continue;
                // X is the offset across the station, Z the elevation.
                var basePoint = new XYZ(Station.StaPoint.X, Station.StaPoint.Y, local.Z);
                result.Add(basePoint + Station.NormalDirection * local.X);
            }
            return result;
        }

        private static IList<XYZ> RemoveRepeatedPoints(IList<XYZ> points)
        {
            var result = new List<XYZ>();
            foreach (var point in points)
            {
                if (result.Any() && result.Last().DistanceTo(point) < Tolerance)
                    continue;
                result.Add(point);
            }
            if (result.Count > 2 && result.First().DistanceTo(result.Last()) < Tolerance)
                result.RemoveAt(result.Count - 1);
            return result;
        }

        private static bool IsOnOneLine(IList<XYZ> points)
        {
            var first = points.First();
            var far = points.OrderByDescending(s => s.DistanceTo(first)).First();
            if (far.DistanceTo(first) < Tolerance)
                return true;
            var direction = (far - first).Normalize();
            return points.All(s => (s - first).CrossProduct(direction).GetLength() < Tolerance);
        }

        private static IList<Curve> CreateLines(IList<XYZ> points, bool close)
        {
            var curves = new List<Curve>();
            for (var i = 0; i < points.Count - 1; i++)
                curves.Add(Line.CreateBound(points[i], points[i + 1]));
            if (close && points.Count > 2)
                curves.Add(Line.CreateBound(points.Last(), points.First()));
            return curves;
        }

        public void SetStaionNumber(int index)
        {
            StationNumber = index;
        }

        /// <summary>
        /// True when every vertex of the other outline lies on this one, e.g. a link running along
        /// an edge of a closed shape.
        /// </summary>
        public bool IsContains(RoadwayCrossSection other)
        {
            if (!IsValid || !other.IsValid)
                return false;
            var curves = CurveLoop.ToList();
            return other.CurveLoop
                .SelectMany(s => new[] { s.GetEndPoint(0), s.GetEndPoint(1) })
                .All(p => curves.Any(c => c.Distance(p) < Tolerance));
        }

        /// <summary>
        /// Outlines of the same name, side and kind with as many curves, so two of them can be
        /// lofted into one another.
        /// </summary>
        public bool EqualCrossSection(RoadwayCrossSection other)
        {
            return other != null
                   && IsValid == other.IsValid
                   && Name == other.Name
                   && Side.Equals(other.Side)
                   && IsClosed == other.IsClosed
                   && CurveLoop?.Count() == other.CurveLoop?.Count();
        }

        public void Show(Document doc)
        {
            if (CurveLoop == null)
                return;
            var directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();
            directShapeCreator.Init(doc);
            foreach (var curve in CurveLoop)
                directShapeCreator.Create(curve);
        }

        public bool IsClosed => !IsFlatClosedSection && (IsClosedFromNodeAttribute || IsClosedFromNodePoints || IsClosedFromGeometry);
        public string Name { get; }
        public Side Side { get; }
        public AlignmentStation Station { get; }
        public int StationNumber { get; private set; }
        public CrossSectionElement CrossSectionWithMaterial { get; }
        public CurveLoop CurveLoop { get; private set; }
        public XYZ Center { get; private set; }
        public bool IsValid { get; private set; }
        public bool IsSelected { get; }
        public bool IsClosedFromNodeAttribute { get; }
        public bool IsClosedFromNodePoints { get; }
        public bool IsClosedFromGeometry { get; private set; }
        public bool IsFlatClosedSection { get; }
    }
}
