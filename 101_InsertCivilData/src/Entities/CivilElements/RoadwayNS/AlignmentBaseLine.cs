/*
 * Builds a road alignment baseline from a LandXML-style alignment node by pairing a plan path with
 * a vertical profile. The constructor resolves the XML helpers, turns the CoordGeom children into
 * lines, arcs and spirals, and turns a chosen profile into elevation segments. It then snaps the
 * profile's end station to the plan length when the two nearly match. Callers query a 3D station
 * point by taking plan XY from the path and Z from the profile at the same parameter. Validity is
 * fixed at construction and requires both multi-curves to exist and report valid.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.CurveEndsMergerNS;
using InsertCivilData.Entities.DirectShapeCreatorNS;
using InsertCivilData.Entities.LineFilletMasterNS;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.SpiralManagerNS;
using InsertCivilData.Entities.XmlCoordinateTransformerNS;
using InsertCivilData.Entities.XmlNodeValuesExtractorNS;
using InsertCivilData.IoC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace InsertCivilData.Entities.CivilElements.RoadwayNS
{
    internal class AlignmentBaseLine
    {
        IXmlCoordinateTransformer _xmlCoordinateTransformer;
        ILineFilletMaster _lineFilletMaster;
        ICurveEndsMerger _curveEndsMerger;
        IMultiCurve _pathMultiCurve;
        IMultiCurve _profileMultiCurve;
        IXmlNodeValuesExtractor _xmlNodeValuesExtractor;
        /// <summary>
        /// The order matters: the helpers must be resolved before either curve is parsed, and the
        /// adjustment needs both curves built. A null profile name becomes empty, so the name match
        /// fails and the fallback profile is used.
        /// </summary>
        public AlignmentBaseLine(XmlNode alignmentNode, string profileName)
        {
            InitEntities();
            _pathMultiCurve = GetPathMultiCurve(alignmentNode);
            _profileMultiCurve = GetProfileMultiCurve(alignmentNode, profileName ?? String.Empty);
            AdjustProfileToPath();
            IsValid = _profileMultiCurve?.IsValid() == true && _pathMultiCurve?.IsValid() == true;
        }

        /// <summary>
        /// Takes prebuilt curves and skips XML parsing; only the two curves and IsValid are set
        /// here, and the XML helper fields stay unresolved.
        /// </summary>
        public AlignmentBaseLine(IMultiCurve planMultiCurve, IMultiCurve profileMultiCurve)
        {
            _pathMultiCurve = planMultiCurve;
            _profileMultiCurve = profileMultiCurve;
            IsValid = _profileMultiCurve?.IsValid() == true && _pathMultiCurve?.IsValid() == true;
        }

        public bool IsValid { get; }

        /// <summary>
        /// The profile's X axis is a station distance, so its last end X is compared with the
        /// summed plan length. The end point is rescaled only when the ratio is within 1e-5 of one;
        /// larger differences leave the profile untouched. Example: plan 1000.0005, profile end X
        /// 1000, factor 1.0000005, so the end X becomes 1000.0005.
        /// </summary>
        private void AdjustProfileToPath()
        {
            if (_pathMultiCurve == null || _profileMultiCurve == null)
            {
                return;
            }
            var planLength = _pathMultiCurve.GetCivilCurves().Sum(s => s.Curve.Length);
            var lastProfileCurve = _profileMultiCurve.GetCivilCurves().LastOrDefault();
            if (lastProfileCurve?.Curve == null)
            {
                return;
            }
            var profileLength = lastProfileCurve.Curve.GetEndPoint(1).X;
            var correctFactor = planLength / profileLength;
            if (Math.Abs(1 - correctFactor) > 1e-5)
            {
                return;
            }
            var longCivilCurve = _profileMultiCurve.GetCivilCurves().LastOrDefault();
            var lastCurveEndPoint = longCivilCurve.Curve.GetEndPoint(1);
            var correctedPoint = new XYZ(lastCurveEndPoint.X * correctFactor, lastCurveEndPoint.Y, lastCurveEndPoint.Z);
            longCivilCurve.AdjustEndPoint(correctedPoint);
        }

        /// <summary>
        /// Sends every curve of the multi-curve to the shape creator, each one created separately.
        /// </summary>
        void DrawMultiCurve(IMultiCurve pathMultiCurve)
        {
            var directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();
            foreach (var item in pathMultiCurve.GetCurves())
            {
                directShapeCreator.Create(item);
            }
        }
        void InitEntities()
        {
            _xmlCoordinateTransformer = IoCContainer.ResolveMain<IXmlCoordinateTransformer>();
            _lineFilletMaster = IoCContainer.ResolveMain<ILineFilletMaster>();
            _curveEndsMerger = IoCContainer.ResolveMain<ICurveEndsMerger>();
            _xmlNodeValuesExtractor = IoCContainer.ResolveMain<IXmlNodeValuesExtractor>();
        }

        /// <summary>
        /// Design profiles are searched before existing ones. The first whose name attribute equals
        /// the requested name wins; otherwise the first profile with any child nodes is used. No
        /// Profiles node or no candidate yields null rather than an invalid multi-curve.
        /// </summary>
        IMultiCurve GetProfileMultiCurve(XmlNode alignmentNode, string profileName)
        {
            var profilesNode = _xmlNodeValuesExtractor.GetChildNodesByName(alignmentNode, "Profiles").FirstOrDefault();
            if (profilesNode == null)
            {
                return null;
            }

            var desProfileAlignsNode = _xmlNodeValuesExtractor.GetChildNodesByName(profilesNode, "ProfileAlignDes");
            var exProfileAlignsNode = _xmlNodeValuesExtractor.GetChildNodesByName(profilesNode, "ProfileAlignEx");

            var allProfilesNode = desProfileAlignsNode.Concat(exProfileAlignsNode).ToList();
            var profileAlignNode = allProfilesNode.FirstOrDefault(x=>_xmlNodeValuesExtractor.GetStringAttributeByName(x, "name").Equals(profileName)) ?? allProfilesNode.FirstOrDefault(x=>x.ChildNodes.Cast<XmlNode>().Any());
            if (profileAlignNode == null)
            {
                return null;
            }
            var civilCurves = GetCivilCurves(profileAlignNode);
            // Ends closer than 0.1 model units are joined before validity is checked.
            _curveEndsMerger.MergeEnds(civilCurves, 0.1);
            if (civilCurves.Any(x => !x.IsValid()))
            {
                return MultiCurve.CreateInvalid();
            }
            return new MultiCurve(civilCurves, MultiCurveType.Profile);
        }

        /// <summary>
        /// Any other element name yields an empty list.
        /// </summary>
        IList<CivilCurve> GetCivilCurves(XmlNode profileAlignNode)
        {
            switch (profileAlignNode.Name)
            {
                case "ProfileAlignDes":
                    return GetCivilCurvesFromDesignProfile(profileAlignNode);
                case "ProfileAlignEx":
                    return GetCivilCurvesFromExistingProfile(profileAlignNode);
                default:
                    return new List<CivilCurve>();
            }
        }

        /// <summary>
        /// An existing-ground profile is a point list, so it becomes straight segments with no
        /// fillets.
        /// </summary>
        private IList<CivilCurve> GetCivilCurvesFromExistingProfile(XmlNode profileNode)
        {
            var pointNode = _xmlNodeValuesExtractor.GetChildNodesByName(profileNode, "PointGeodeticList").FirstOrDefault();
            if(pointNode == null)
            {
                return new List<CivilCurve>();
            }
            var points = _xmlCoordinateTransformer.GetExistedProfilePoints(pointNode);
            return ConnectPointsToCivilLines(points);
            
        }

        /// <summary>
        /// n points give n-1 lines; zero or one point gives an empty list. Unlike CreateIniLines, a
        /// failing segment here is not caught.
        /// </summary>
        IList<CivilCurve> ConnectPointsToCivilLines(IList<XYZ> points)
        {
            var result = new List<CivilCurve>();
            for (int i = 0; i < points.Count - 1; i++)
            {
                var civilLine = new CivilLine(Line.CreateBound(points[i], points[i + 1]));
                result.Add(civilLine);
            }
            return result;
        }
        /// <summary>
        /// Children without an elevation coordinate are dropped before lines are built, but the
        /// fillet step still receives every child node.
        /// </summary>
        IList<CivilCurve> GetCivilCurvesFromDesignProfile(XmlNode profileAlignNode)
        {
            var pointNodes = profileAlignNode.ChildNodes.Cast<XmlNode>().ToList();
            var xYZList = pointNodes.Select(_xmlCoordinateTransformer.GetElevationCoord).Where(x => x != null).ToList();
            var iniLines = CreateIniLines(xYZList);
            var linesWithFillets = AddFilletToLines(iniLines, pointNodes);
            return linesWithFillets;
        }

        private IList<CivilCurve> AddFilletToLines(IList<Line> linesWithMergedEnds, List<XmlNode> pointNodes)
        {
            return _lineFilletMaster.CreateFillets(linesWithMergedEnds, pointNodes);
        }
        /// <summary>
        /// Segments that Revit refuses to create, such as ones whose points are too close, are
        /// skipped, so the result may hold fewer than n-1 lines.
        /// </summary>
        private IList<Line> CreateIniLines(List<XYZ> pointCoord)
        {
            var lines = new List<Line>();
            for (int i = 0; i < pointCoord.Count - 1; i++)
            {
                try
                {
                    lines.Add(Line.CreateBound(pointCoord[i], pointCoord[i + 1]));
                }
                catch { }
            }
            return lines;
        }

        /// <summary>
        /// Each CoordGeom child becomes one curve in document order. A single unrecognised or
        /// unbuildable element makes the whole path invalid instead of leaving a gap.
        /// </summary>
        IMultiCurve GetPathMultiCurve(XmlNode alignmentNode)
        {
            var coordGeomNode = _xmlNodeValuesExtractor.GetChildNodesByName(alignmentNode, "CoordGeom").FirstOrDefault();
            if (coordGeomNode == null)
            {
                return null;
            }
            var civilCurves = coordGeomNode.ChildNodes.Cast<XmlNode>().ToList().Select(GetCurvesFromCurveNode).ToList();
            if (civilCurves.Any(x => x == null))
            {
                return MultiCurve.CreateInvalid();
            }
            _curveEndsMerger.MergeEnds(civilCurves, 0.1);
            if (civilCurves.Any(x => !x.IsValid()))
            {
                return MultiCurve.CreateInvalid();
            }
            return new MultiCurve(civilCurves, MultiCurveType.Alignment);
        }

        /// <summary>
        /// Draws the underlying Revit curve of each civil curve.
        /// </summary>
        void DrawCivilCurves(IList<CivilCurve> curves)
        {
            var directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();
            foreach (var civilCurve in curves)
            {
                directShapeCreator.Create(civilCurve.Curve);
            }
        }

        private void DrawCurves(IList<Curve> curves)
        {
            var directShapeCreator = IoCContainer.ResolveMain<IDirectShapeCreator>();
            foreach (var curve in curves)
            {
                directShapeCreator.Create(curve);
            }
        }

        /// <summary>
        /// Reads the length attribute and converts it through the coordinate transformer; a missing
        /// attribute stays null.
        /// </summary>
        private double? GetLengthFromNode(XmlNode argS)
        {
            var length = _xmlNodeValuesExtractor.GetDoubleAttributeByName(argS, "length");
            return length != null ? _xmlCoordinateTransformer.ConvertValue(length.Value) : null;
        }

        /// <summary>
        /// Maps Line, Curve and Spiral elements to their builders; any other name gives null.
        /// </summary>
        private CivilCurve GetCurvesFromCurveNode(XmlNode curveNode)
        {
            switch (curveNode.Name)
            {
                case "Line":
                    return CreateLineCivilCurve(curveNode);
                case "Curve":
                    return CreateArcCivilCurve(curveNode);
                case "Spiral":
                    return CreateSpiralCivilCurve(curveNode);
                default:
                    break;
            }
            return null;
        }

        private CivilCurve CreateSpiralCivilCurve(XmlNode curveNode)
        {
            var spiralManager = IoCContainer.ResolveMain<ISpiralManager>();
            return spiralManager.GetCivilCurve(curveNode);
        }

        /// <summary>
        /// Missing Start or End, or a failed construction, such as coincident points, gives null.
        /// </summary>
        private CivilCurve CreateLineCivilCurve(XmlNode curveNode)
        {
            var startNode = _xmlNodeValuesExtractor.GetChildNodesByName(curveNode, "Start").FirstOrDefault();
            if(startNode == null)
            {
                return null;
            }
            var start = _xmlCoordinateTransformer.GetPlaneCoord(startNode);
            var endNode = _xmlNodeValuesExtractor.GetChildNodesByName(curveNode, "End").FirstOrDefault();
            if (endNode == null)
            {
                return null;
            }
            var end = _xmlCoordinateTransformer.GetPlaneCoord(endNode);

            try
            {
                return new CivilLine(start, end);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Builds an arc from its Start, End, Center and PI points plus a point halfway along the
        /// sweep, whose direction depends on the rot attribute.
        /// </summary>
        private CivilCurve CreateArcCivilCurve(XmlNode curveNode)
        {
            var dict = GetDict(curveNode);
            if (!IsValidDict(dict))
            {
                return null;
            }
            var rotationType = GetRotation(curveNode);
            if (rotationType.Equals(RotationType.Undefined))
            {
                return null;
            }
            // Angles are measured from +X around +Z for ccw and around -Z for cw, so both are
            // positive in the travel direction.
            var startVec = dict[XmlArcPoint.Start] - dict[XmlArcPoint.Center];
            var rotationVector = rotationType.Equals(RotationType.CounterClockwise) ? XYZ.BasisZ : XYZ.BasisZ.Negate();
            var curveStartAngle = XYZ.BasisX.AngleOnPlaneTo(startVec, rotationVector);
            var endVec = dict[XmlArcPoint.End] - dict[XmlArcPoint.Center];
            var curveEndAngle = XYZ.BasisX.AngleOnPlaneTo(endVec, rotationVector);
            // Wraps the end past the start so the sweep is always measured forward, e.g. start
            // 3π/2, end π/2 becomes 5π/2, giving a sweep of π.
            if (curveEndAngle < curveStartAngle)
            {
                curveEndAngle += 2 * Math.PI;
            }
            var angle = curveEndAngle - curveStartAngle;
            // Rotating the start vector by half the sweep gives the mid-arc point. Example: center
            // (0,0), start (1,0), end (0,1); ccw sweeps π/2 giving (0.707,0.707), while cw sweeps
            // 3π/2 giving (-0.707,-0.707).
            var neededVector = Transform.CreateRotation(rotationVector, angle * 0.5).OfVector(startVec) + dict[XmlArcPoint.Center];
            return new CivilArc(dict[XmlArcPoint.Start], dict[XmlArcPoint.End], dict[XmlArcPoint.Center], dict[XmlArcPoint.PI], neededVector);
        }

        /// <summary>
        /// Only the exact strings cw and ccw are recognised; anything else, including a missing
        /// attribute, is Undefined and the arc is rejected.
        /// </summary>
        private RotationType GetRotation(XmlNode curveNode)
        {
            switch (_xmlNodeValuesExtractor.GetStringAttributeByName(curveNode, "rot"))
            {
                case "cw":
                    return RotationType.Clockwise;
                case "ccw" :
                    return RotationType.CounterClockwise;
            }
            return RotationType.Undefined;
        }

        private bool IsValidDict(Dictionary<XmlArcPoint, XYZ> dict)
        {
            return dict.All(x => x.Value != null);
        }

        /// <summary>
        /// Holds one entry per XmlArcPoint value, read from the child element named after that
        /// value; a missing child leaves a null entry.
        /// </summary>
        Dictionary<XmlArcPoint, XYZ> GetDict(XmlNode curveNode)
        {
            var result = Enum.GetValues(typeof(XmlArcPoint)).Cast<XmlArcPoint>().ToDictionary(x => x, y => _xmlCoordinateTransformer.GetPlaneCoordFromChild(curveNode, y.ToString()));
            return result;
        }

        /// <summary>
        /// The same parameter serves as the plan distance and the profile X station. A null from
        /// either curve gives null.
        /// </summary>
        public XYZ GetStaPoint(double param)
        {
            var planeCoord = _pathMultiCurve.Evaluate(param);
            if(planeCoord == null)
            {
                return null;
            }
            var elevation = _profileMultiCurve.EvaluateByX(param);
            if(elevation == null)
            {
                return null;
            }
            return new XYZ(planeCoord.X, planeCoord.Y, elevation.Z);
        }

        public XYZ GetTangentDirection(double param)
        {
            return _pathMultiCurve.GetTangentDirection(param);
        }

        /// <summary>
        /// True when either multi-curve holds a null curve slot.
        /// </summary>
        public bool IsGaped()
        {
            return _pathMultiCurve.GetCurves().Any(x => x == null) ||_profileMultiCurve.GetCurves().Any(x => x == null);
        }

        public IMultiCurve GetPathMultiCurve()
        {
            return _pathMultiCurve ;
        }

        public IMultiCurve GetProfileMultiCurve()
        {
            return _profileMultiCurve;
        }
    }
}
