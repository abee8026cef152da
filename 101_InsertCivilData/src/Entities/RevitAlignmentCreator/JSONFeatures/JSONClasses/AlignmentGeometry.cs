/*
 * Horizontal alignment geometry: an ordered list of JSON curves plus a tag, a parameter range and
 * a list of spirals, written in groups by GroupingConverter. It is built either from a
 * multi-curve, with each civil curve converted by the resolved curve factory, or from a given
 * curve list. Spirals can be swapped out for tessellated lines and later restored.
 * TessellateSpiralsToLines moves each spiral into Spirals and replaces it in curves with its
 * lines. CollectLinesToSpirals puts each spiral back in place of its line run, refitted as a
 * Hermite spline. OrderCurves rearranges curves into one connected chain or empties the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONCurveFactoryNS;
using InsertCivilData.IoC;
using Newtonsoft.Json;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public class AlignmentGeometry
    {
        /// <summary>
        /// Set only by the two non-default constructors; the parameterless one used during reading
        /// leaves it null.
        /// </summary>
        private readonly IJSONCurveFactory _jsonCurveFactory;
        public AlignmentGeometry()
        {
            Spirals = new List<JSONCurve>();
        }
        internal AlignmentGeometry(IMultiCurve multiCurve, bool isTag)
        {
            _jsonCurveFactory = IoCContainer.ResolveMain<IJSONCurveFactory>();
            // A null tag is omitted by GroupingConverter when writing, so isTag decides whether
            // tag appears in the output at all.
            tag = isTag ? string.Empty : null;
            range = Range.GetZeroRange();
            curves = GetCurves(multiCurve);
            Spirals = new List<JSONCurve>();
        }
        public AlignmentGeometry(IList<JSONCurve> horizontalCurves)
        {
            _jsonCurveFactory = IoCContainer.ResolveMain<IJSONCurveFactory>();
            tag = string.Empty;
            range = Range.GetZeroRange();
            curves = horizontalCurves.ToList();
            Spirals = new List<JSONCurve>();
        }

        [GroupAttribute(JsonGroupType.String)]
        public string tag { get; set; }

        [GroupAttribute(JsonGroupType.Curves)]
        public List<JSONCurve> curves { get; set; }

        [GroupAttribute(JsonGroupType.ParamRange)]
        public Range range { get; set; }

        [GroupAttribute(JsonGroupType.Spirals)]
        public List<JSONCurve> Spirals { get; set; }

        private List<JSONCurve> GetCurves(IMultiCurve multiCurve)
        {
            return multiCurve.GetCivilCurves().Select(GetJSONCurvesFromCurve).ToList();
        }
        private JSONCurve GetJSONCurvesFromCurve(CivilCurve curve)
        {
            var jsonCurve = _jsonCurveFactory.Create(curve);
            return jsonCurve;
        }
        public void TessellateSpiralsToLines()
        {
            Spirals = new List<JSONCurve>();
            // Iterates over a snapshot because curves changes inside the loop; for example [L, S,
            // A], where S yields three lines, becomes [L, l1, l2, l3, A] with Spirals [S].
            foreach (var spiral in curves.OfType<JSONSpiral>().ToList())
            {
                var lineCurves = spiral.TessellateToLines();
                var spiralIndex = curves.IndexOf(spiral);
                curves.RemoveAt(spiralIndex);
                curves.InsertRange(spiralIndex, lineCurves);
                Spirals.Add(spiral);
            }
        }
        public void CollectLinesToSpirals()
        {
            
            // Each spiral's StartLineGuid and EndLineGuid must match guids of curves in the list;
            // the inclusive run between them is replaced. With the start at index 1 and the end at
            // 3, rangeLength is 3, so indexes 1 to 3 are removed and the spiral is inserted at 1.
            foreach (var spiral in Spirals.Cast<JSONSpiral>().ToList())
            {
                var startLine = curves.FirstOrDefault(x => x.guid.Equals(spiral.StartLineGuid));
                int startLineIndex = curves.IndexOf(startLine);
                var endLine = curves.FirstOrDefault(x => x.guid.Equals(spiral.EndLineGuid));
                int endLineIndex = curves.IndexOf(endLine);
                var rangeLength = endLineIndex - startLineIndex + 1;
                var lineCurves = curves.GetRange(startLineIndex, rangeLength).OfType<JSONLine>().ToList();
                curves.RemoveRange(startLineIndex, rangeLength);
                var curve = CollectCurveFromLines(lineCurves);
                spiral.SetCurve(curve);
                curves.Insert(startLineIndex, spiral);
            }
        }
        private Autodesk.Revit.DB.Curve CollectCurveFromLines(List<JSONLine> lineCurves)
        {
            // Each line runs from position to position plus direction; the spline passes through
            // every line's start and the last line's end, so two lines give three points.
            var lines = lineCurves.Select(s => Autodesk.Revit.DB.Line.CreateBound(s.position.ToXYZ(), s.position.ToXYZ() + s.direction.ToXYZ())).ToList();
            var points = lines.Select(s => s.GetEndPoint(0)).ToList();
            points.Add(lines.LastOrDefault().GetEndPoint(1));
            var spline = Autodesk.Revit.DB.HermiteSpline.Create(points, false);
            return spline;
        }
        public void SetTransform(Autodesk.Revit.DB.Transform transform)
        {
            foreach (var curve in curves)
                curve.SetTransform(transform);
        }
        public void Scale(double scaleFactor)
        {
            foreach (var curve in curves)
                curve.Scale(scaleFactor);
        }
        public void OrderCurves()
        {
            // Keys are the Revit curves, so each ordered Revit curve maps back to its JSON
            // wrapper.
            var dict = curves.ToDictionary(x => x.GetCurve(), x => x);
            var orderCurves = dict.Select(s => s.Key).ToList();
            var finCurves = new Common.GeomUtils().OrderCurves(orderCurves);
            // Anything other than exactly one ordered result leaves the geometry with no curves.
            if (finCurves.Count != 1)
            {
                SetInvalidCurves();
                return;
            }
            curves = finCurves[0].Select(s => dict[s]).ToList();
        }
        private void SetInvalidCurves()
        {
            curves = new List<JSONCurve>();
        }
    }
}
