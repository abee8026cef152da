/*
 * Holds one alignment for XML serialization: a name attribute, the horizontal geometry (CoordGeom)
 * and a list of profiles. Horizontal geometry is built in three steps: each JSON curve is
 * converted through curveConverter, each curve's start is snapped onto the previous curve's end
 * when the gap is tiny, and the PI of interior arcs and spirals is recomputed where the tangents
 * of their JSON neighbours cross. A profile is built from vertical JSON curves as PVI points and
 * curve elements placed between lines. When the sequence does not alternate as expected, a new
 * unnamed AlignmentProfileCustom is returned instead.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using MultiLan;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [XmlType(TypeName = "Alignment")]
    public class AlignmentXML
    {
        [XmlAttribute]
        public string name;
        private List<AlignmentProfile> profile = new List<AlignmentProfile>();
        private List<AlignmentCurveXML> coordGeom = new List<AlignmentCurveXML>();
        /// <summary>
        /// Turns each JSON curve into its XML curve type; the single-curve GenerateCoordGeom
        /// overload calls it.
        /// </summary>
        private readonly ICurveConverter curveConverter;

        public AlignmentXML()
        {

        }

        /// <summary>
        /// Creates a list of XML curves from a JSON alignment curve representation.
        /// </summary>
        /// <param name="alignmentGeometry">The alignment geometry.</param>
        /// <returns> The list of XML curves. </returns>
        private List<AlignmentCurveXML> GenerateCoordGeom(RootJson alignmentGeometry)
        {
            var alignmentCurves = alignmentGeometry.CoreComponent.curveGeometry.horizontalGeometry.curves;
            // Select keeps the order, so curvesList[i] matches alignmentCurves[i];
            // AdjustCurvesPIPoint relies on that index match.
            var curvesList = alignmentCurves.Select(GenerateCoordGeom).ToList();
            // Both adjustments change the XML curves in place. The PI step reads the JSON curves
            // rather than the snapped points, so its result does not depend on the snapping.
            AdjustCurves(curvesList);
            AdjustCurvesPIPoint(curvesList, alignmentCurves);
            return curvesList;
        }

		/// <summary>
		/// Adjusts the curves in the curves list to ensure continuity.
		/// </summary>
		private void AdjustCurves(List<AlignmentCurveXML> curvesList)
        {
            // Stops at Count - 1 so that every curve has a successor; an empty or one-item list is
            // left as it is.
            for (var i = 0; i < curvesList.Count - 1; i++)
            {
                var xmlCurve = curvesList[i];
                var nextXmlCurve = curvesList[i + 1];
                // A gap above this threshold is kept; a smaller gap, including zero, is closed.
                if (xmlCurve.End.DistanceTo(nextXmlCurve.Start) > 0.0032808398950131233)
                    continue;
                // The next curve's start takes the previous curve's end value, so the two are
                // written with the same coordinates.
                nextXmlCurve.Start = xmlCurve.End;
            }
        }

		/// <summary>
		/// Adjusts the PI point of each curve in the curvesList.
		/// </summary>
		private void AdjustCurvesPIPoint(List<AlignmentCurveXML> curvesList,
			List<JSONCurve> jsonCurvesList)
        {
            // Skips the first and last curve because a PI needs a neighbour on both sides; lists
            // with fewer than three curves are left unchanged.
            for (int i = 1; i < curvesList.Count - 1; i++)
            {
                var currentAlignmentCurve = curvesList[i];
                // Only arcs and spirals get a PI; all other curve types are skipped.
                if (!(currentAlignmentCurve is (ArcXML or SpiralXML)))
                    continue;

                // Reads the JSON curves at the same indices, relying on the one-to-one order set
                // up in GenerateCoordGeom.
                var previousCurve = jsonCurvesList[i - 1].GetCurve();
                var nextCurve = jsonCurvesList[i + 1].GetCurve();
                // BasisX of the derivatives at the end parameter is the tangent direction where
                // the previous curve ends. An unbound line along it stands for the incoming
                // tangent.
                var previousDirectionEnd = previousCurve.ComputeDerivatives(previousCurve.GetEndParameter(1), false).BasisX;
                var line1UnboundPreviousCurve = Line.CreateUnbound(previousCurve.GetEndPoint(1), previousDirectionEnd);
                // The outgoing tangent is built the same way, from the next curve's start point
                // and its start direction.
                var nextDirectionStart = nextCurve.ComputeDerivatives(nextCurve.GetEndParameter(0), false).BasisX;
                var line2FollowingCurve =
                    Line.CreateUnbound(nextCurve.GetEndPoint(0), nextDirectionStart);
                // Overlap is the result when the tangents cross. Any other result, such as for
                // parallel tangents, leaves the curve's existing PI in place.
                var intersectResult = line1UnboundPreviousCurve.Intersect(line2FollowingCurve, out var intersectionResultArray);
                if (!intersectResult.Equals(SetComparisonResult.Overlap))
                    continue;
                
                // Only X and Y of the crossing are kept, because the PI is written as a 2D point.
                var intersectionXYZPoint = intersectionResultArray[0].XYZPoint;
                var xmlPoint = new XmlPoint(intersectionXYZPoint.X, intersectionXYZPoint.Y);
                switch (currentAlignmentCurve)
                {
                    case ArcXML currentArc:
                        currentArc.PI = xmlPoint;
                        break;
                    case SpiralXML spiral:
                        spiral.PI = xmlPoint;
                        break;
                    default:
                        // Not reached while the filter above admits only ArcXML and SpiralXML.
                        throw new ArgumentOutOfRangeException(LangItem.getKey("Invalid_type_of_curve_here"));
                }
            }
        }

        /// <summary>
        /// Generates a profile based on a list of JSON curves.
        /// </summary>
        /// <param name="profData">The list of JSON curves.</param>
        /// <returns>
        /// The generated profile.
        /// If the profData list is empty, a profile holding only its name is returned.
        /// If the curves do not form a valid profile, a default AlignmentProfileCustom is returned.
        /// </returns>
        private AlignmentProfile GenerateProfile(List<JSONCurve> profData)
        {
            // Starts with a named custom profile. Every early exit below returns a fresh unnamed
            // one instead, dropping any points already added.
            var alignmentProf = new AlignmentProfileCustom
            {
                Name = LangItem.getKey("Profile_definition")
            };
            if (!profData.Any())
                return alignmentProf;
            var firstHorizontalCurve = profData.FirstOrDefault();
            // X and Y of the first curve's start point become the first PVI.
            var previousDirectionEnd = firstHorizontalCurve!.GetCurve().GetEndPoint(0);
            var firstPoint = new PVIPoint(previousDirectionEnd.X, previousDirectionEnd.Y);
            alignmentProf.Points.Add(firstPoint);
            // Steps through the curves in pairs. Line then line adds the first line's end as a
            // PVI. Line, curve, line adds one curve element and moves i past the curve. Example
            // [L1, C, L2, L3]: i=0 adds a curve element at the crossing of L1 and L2, and i
            // becomes 1. Then i=2 adds L2's end. The loop stops at 3, and L3's end is added after
            // it.
            for (var i = 0; i < profData.Count - 1; i++)
            {
                // The item at i must always be a line. A curve at index 0, or two curves in a row,
                // ends the build.
                if (profData[i] is not JSONLine currentVerticalCurve)
                    return new AlignmentProfileCustom();
                var nextVerticalCurve = profData[i + 1];
                switch (nextVerticalCurve)
                {
                    case JSONLine:
                        {
                            // Two lines in a row meet at the first line's end, which becomes a
                            // PVI.
                            var pviPoint = currentVerticalCurve.GetCurve().GetEndPoint(1);
                            alignmentProf.Points.Add(new PVIPoint(pviPoint.X, pviPoint.Y));
                            break;
                        }
                    default:
                        {
                            // A curve must be followed by a line; a curve in last position has
                            // no following line and gives up the same way.
                            if (i + 2 >= profData.Count || profData[i + 2] is not JSONLine followingLine)
                                return new AlignmentProfileCustom();

                            // Moves past the curve so that the next pass starts at the following
                            // line, which then serves as the incoming tangent for what comes after
                            // it.
                            i++;
                            // The curve element sits where the infinite extensions of the two
                            // lines cross, not on the curve itself. Parallel lines give null and
                            // end the build.
                            var interPoint = GetCommonPoint(currentVerticalCurve, followingLine);
                            if (interPoint == null)
                                return new AlignmentProfileCustom();

                            switch (nextVerticalCurve)
                            {
                                case JSONCircle jsonCircle:
                                    {
                                        var circCurve = new CircCurve(jsonCircle, interPoint);
                                        alignmentProf.Points.Add(circCurve);
                                        break;
                                    }
                                case JSONVerticalCurve verticalCurve:
                                    {
                                        // Compares the horizontal runs from start to PVI and from
                                        // PVI to end. Example: start 100, PVI 150, end 200 gives
                                        // runs of 50 and 50, so a ParaCurve is added. An end of
                                        // 210 gives 60, so an UnsymParaCurve is added. A missing x
                                        // makes Value throw InvalidOperationException.
                                        var pvi = verticalCurve.pvi.x!.Value;
                                        var xStart = verticalCurve.startPoint.x!.Value;
                                        var xDistStartAndPvI = Math.Abs(pvi - xStart);
                                        var xEnd = verticalCurve.endPoint.x!.Value;
                                        var xDistEndAndPVI = Math.Abs(pvi - xEnd);
                                        if (Math.Abs(xDistEndAndPVI - xDistStartAndPvI) < 1e-5)
                                        {
                                            var paraCurve = new ParaCurve(verticalCurve, interPoint);
                                            alignmentProf.Points.Add(paraCurve);
                                        }
                                        else
                                        {
                                            var unsymParaCurve = new UnsymParaCurve(verticalCurve, interPoint);
                                            alignmentProf.Points.Add(unsymParaCurve);
                                        }
                                        break;
                                    }
                                default:
                                    return new AlignmentProfileCustom();
                            }

                            break;
                        }
                }
            }

            // With a single curve the loop does not run, and the profile is that curve's start and
            // end, whatever its type.
            var lastVerticalCurve = profData.LastOrDefault();
            var pviFinalPoint = lastVerticalCurve!.GetCurve().GetEndPoint(1);
            var lastPoint = new PVIPoint(pviFinalPoint.X, pviFinalPoint.Y);
            alignmentProf.Points.Add(lastPoint);
            return alignmentProf;

        }

        /// <summary>
        /// Retrieves the common point between two JSON lines.
        /// </summary>
        /// <param name="first">The first JSON line.</param>
        /// <param name="second">The second JSON line.</param>
        /// <returns>The common point between the two JSON lines.</returns>
        private XYZ GetCommonPoint(JSONLine first, JSONLine second)
        {
            // MakeUnbound acts on the clone, so the curve that GetCurve returned keeps its bounds.
            var boundedFirstCurve = first.GetCurve().Clone();
            boundedFirstCurve.MakeUnbound();
            var boundedSecondCurve = second.GetCurve().Clone();
            boundedSecondCurve.MakeUnbound();
            // Unbound lines cross even when the segments themselves do not reach each other. Any
            // result other than Overlap, such as for parallel lines, gives null.
            var intersectResult = boundedFirstCurve.Intersect(boundedSecondCurve, out var insertArray);
            if (!intersectResult.Equals(SetComparisonResult.Overlap))
                return null;
            return insertArray[0].XYZPoint;
        }
        
        /// <summary>
        /// Per-curve overload used by the Select in the list-building GenerateCoordGeom; it hands
        /// the curve to curveConverter.
        /// </summary>
        private AlignmentCurveXML GenerateCoordGeom(JSONCurve jsonCurve) 
            => curveConverter.ConvertCurve(jsonCurve);

        /// <summary>
        /// The item mappings let the serializer write LineXML, ArcXML and SpiralXML entries in one
        /// list, each under its own element name.
        /// </summary>
        [XmlArrayItem(Type = typeof(LineXML))]
        [XmlArrayItem(Type = typeof(ArcXML))]
        [XmlArrayItem(Type = typeof(SpiralXML))]
        public List<AlignmentCurveXML> CoordGeom
        {
            get => coordGeom;
            set => coordGeom = value;
        }
        /// <summary>
        /// Maps surface and custom profiles to their own element names within one list.
        /// </summary>
        [XmlArrayItem(Type = typeof(AlignmentProfileSurface))]
        [XmlArrayItem(Type = typeof(AlignmentProfileCustom))]
        public List<AlignmentProfile> Profile
        {
            get => profile;
            set => profile = value;
        }
    }
}
