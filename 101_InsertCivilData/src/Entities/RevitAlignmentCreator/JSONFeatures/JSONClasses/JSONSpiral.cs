/*
 * Transition spiral in JSON form: end points, start and end radii, spiral type and length,
 * together with the Revit curve taken from the source SpiralCurve. There is no CreateCurve
 * override, so the curve exists only when the constructor or SetCurve supplies it.
 * TessellateToLines breaks that curve into JSONLine segments. It also records the guids of the
 * first and last segment in StartLineGuid and EndLineGuid.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using InsertCivilData.Common;
using InsertCivilData.TransitionCreationFactoryNS;
using InsertCivilData.IoC;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using System.Linq;
using Newtonsoft.Json;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using Newtonsoft.Json.Serialization;
using InsertCivilData.Entities.SpiralManagerNS;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    public class JSONSpiral : JSONCurve
    {
        public JSONSpiral() : base()
        {
        }

        internal JSONSpiral(SpiralCurve spiralCurve)
        {
            Start = spiralCurve.Start.ToEnvJSONPoint();
            End = spiralCurve.End.ToEnvJSONPoint();
            RadiusStart = spiralCurve.RadiusStart;
            RadiusEnd = spiralCurve.RadiusEnd;
            SpiralType = spiralCurve.SpiralType;
            _curve = spiralCurve.Curve;
            typeid = "Spiral2DMetadata";
            Length = spiralCurve.Length;
        }

        [Group(JsonGroupType.Point2D)]
        public EnvJSONPoint Start { get; set; }

        [Group(JsonGroupType.Point2D)]
        public EnvJSONPoint End { get; set; }

        [Group(JsonGroupType.Float64)]
        public double? RadiusStart { get; set; }

        [Group(JsonGroupType.Float64)]
        public double? RadiusEnd { get; set; }

        [Group(JsonGroupType.Enum)]
        public SpiralType SpiralType { get; set; }

        [Group(JsonGroupType.String)]
        public string StartLineGuid { get; set; }

        [Group(JsonGroupType.String)]
        public string EndLineGuid { get; set; }

        [Group(JsonGroupType.Float64)]
        public Double? Length { get; set; }

        public IList<JSONCurve> TessellateToLines()
        {
            // Needs at least two points after the comparer step; with fewer the list is empty, and
            // reading guid from FirstOrDefault throws NullReferenceException.
            var returnVal = TessellateCurveToLines().Select(s => new JSONLine(s)).Cast<JSONCurve>().ToList();
            StartLineGuid = returnVal.FirstOrDefault().guid;
            EndLineGuid = returnVal.LastOrDefault().guid;
            return returnVal;

        }

        private IList<Line> TessellateCurveToLines()
        {
            var list = _curve.Tessellate().ToList();
            var rTreeXYZComparer = IoCContainer.ResolveMain<IRTreeXYZComparer>();
            var xyzList = rTreeXYZComparer.InitialiseAndDistinct(list, 0.0032808398950131233, isFlat: false);
            var linesList = new List<Line>();

            // Joins neighbouring points in order, so n points give n - 1 lines; for example, 5
            // points give 4 lines.
            for (int i = 0; i < xyzList.Count - 1; i++)
            {
                linesList.Add(Line.CreateBound(xyzList[i], xyzList[i + 1]));
            }

            return linesList;
        }

        public void SetCurve(Curve curve)
        {
            _curve = curve;
        }

        public override void SetTransform(Transform transform)
        {
            // There is no cached-curve rebuild here, so without a curve from the constructor or
            // SetCurve the curve stays null.
            base.SetTransform(transform);
            Start = TransformOfPoint(Start, transform);
            End = TransformOfPoint(End, transform);
            // Lifted operators leave null values null; otherwise radii and length grow with the
            // transform's scale, so Scale(2) doubles them.
            RadiusStart *= transform.Scale;
            RadiusEnd *= transform.Scale;
            Length *= transform.Scale;
        }
    }
}
