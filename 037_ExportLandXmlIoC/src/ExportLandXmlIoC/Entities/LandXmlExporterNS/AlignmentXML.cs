/*
 * Builds a LandXML Alignment from parsed JSON horizontal geometry. CurveConverter turns each JSON
 * curve into a line, arc or spiral element. Consecutive ends closer than a small tolerance are
 * snapped together. Each arc or spiral with a neighbour on both sides gets a PI where the tangents
 * at its neighbours' ends cross. The parameterless constructor leaves both lists empty for the
 * serializer; the JSON constructor fills only CoordGeom, so Profile stays empty.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses;

namespace ExportLandXmlIoC.Entities.LandXmlExporterNS
{
    [System.Xml.Serialization.XmlType(TypeName = "Alignment")]
    public class AlignmentXML
    {
        [System.Xml.Serialization.XmlAttribute()]
        public string name;
        private readonly CurveConverter m_supportMethods = new CurveConverter();

        public AlignmentXML()
        {
            CoordGeom = new List<AlignmentCurveXML>();
            Profile = new List<AlignmentProfile>();
        }

        public AlignmentXML(RootJson rootJson) : this()
        {
            CoordGeom = GetCurves(rootJson);
        }

        private List<AlignmentCurveXML> GetCurves(RootJson rootJson)
        {
            var jsonCurves = rootJson.CoreComponent.curveGeometry.horizontalGeometry.curves;
            // Select keeps the JSON order, so curvesXml[i] always comes from jsonCurves[i];
            // SetPointsOfIntersection relies on that index match.
            var curvesXml = jsonCurves.Select(CreateCurve).ToList();
            
            JoinCurveEnds(curvesXml);
            SetPointsOfIntersection(curvesXml, jsonCurves);
            return curvesXml;
        }

        private void JoinCurveEnds(List<AlignmentCurveXML> curvesXml)
        {
            // Each curve is paired with its successor, so an empty or one-curve list is left
            // unchanged.
            for (var i = 0; i < curvesXml.Count - 1; i++)
            {
                var jsonCurve = curvesXml[i];
                var jsonNextCurve = curvesXml[i + 1];
                // Example: an end at (10, 0) and a next start at (10.002, 0) are 0.002 apart,
                // which is within the tolerance, so the next curve takes this end as its start;
                // larger gaps are left as they are.
                if (jsonCurve.End.DistanceTo(jsonNextCurve.Start) <= 0.0032808398950131233)
                {
                    jsonNextCurve.Start = jsonCurve.End;
                }
            }
        }
        private void SetPointsOfIntersection(List<AlignmentCurveXML> curvesXml, List<JSONCurve> jsonCurves)
        {
            // Starting at 1 and stopping before the last index makes sure that i-1 and i+1 exist,
            // so the first and last curves never get a PI.
            for (var i = 1; i < curvesXml.Count - 1; i++)
            {
                var curveInfo = curvesXml[i];
                if (curveInfo is ArcXML || curveInfo is SpiralXML)
                {
                    var preBaseCurve = jsonCurves[i - 1].GetCurve();
                    var postBaseCurve = jsonCurves[i + 1].GetCurve();
                    // This is the tangent at the previous curve's end; the next curve's tangent is
                    // taken at its start, and the PI is where these two unbound lines cross.
                    var preBaseTangentXyz = preBaseCurve.ComputeDerivatives(preBaseCurve.GetEndParameter(1), false).BasisX;
                    var preBaseLine = Line.CreateUnbound(preBaseCurve.GetEndPoint(1), preBaseTangentXyz);
                    var postBaseTangentXyz = postBaseCurve.ComputeDerivatives(postBaseCurve.GetEndParameter(0), false).BasisX;
                    var postBaseLine = Line.CreateUnbound(postBaseCurve.GetEndPoint(0), postBaseTangentXyz);
                    var pi = CurveIntersectionExtensions.GetIntersectionPoints(preBaseLine, postBaseLine).FirstOrDefault();
                    // When no crossing is found, PI is left unset for that arc or spiral.
                    if (pi != null)
                    {
                        var xmlPoint = new XmlPoint(pi.X, pi.Y);
                        switch (curveInfo)
                        {
                            case ArcXML curve:
                                curve.PI = xmlPoint;
                                break;
                            case SpiralXML spiral:
                                spiral.PI = xmlPoint;
                                break;
                            default:
                                // The type check above admits only ArcXML and SpiralXML, which are
                                // the two cases handled by this switch.
                                throw new ArgumentOutOfRangeException(nameof(curveInfo));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// This works on clones, so MakeUnbound leaves the curves returned by GetCurve bounded.
        /// </summary>
        private XYZ GetIntersection(JSONLine line1, JSONLine line2)
        {
            var lineCurve = line1.GetCurve().Clone();
            lineCurve.MakeUnbound();
            var lineNextCurve = line2.GetCurve().Clone();
            lineNextCurve.MakeUnbound();
            return CurveIntersectionExtensions.GetIntersectionPoints(lineCurve, lineNextCurve).FirstOrDefault();
        }
        

        private AlignmentCurveXML CreateCurve(JSONCurve jsonCurve)
        {
            return m_supportMethods.CreateCurveXml(jsonCurve);
        }
        /// <summary>
        /// The array-item attributes name each CoordGeom child after its concrete type.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItem(typeof(LineXML))]
        [System.Xml.Serialization.XmlArrayItem(typeof(ArcXML))]
        [System.Xml.Serialization.XmlArrayItem(typeof(SpiralXML))]
        public List<AlignmentCurveXML> CoordGeom { get; set; }
        [System.Xml.Serialization.XmlArrayItem(typeof(AlignmentProfileSurface))]
        [System.Xml.Serialization.XmlArrayItem(typeof(AlignmentProfileCustom))]
        public List<AlignmentProfile> Profile { get; set; }
    }
}
