/*
 * Holds one alignment's curves as serializable JSONCurve objects, together with a tag and a
 * parameter range that GroupingConverter writes under their groups. The geometry is built either
 * from an IMultiCurve, through the container's IJSONCurveFactory, or from a ready-made curve list.
 * TessellateSpiralsToLines swaps each spiral in curves for its lines and keeps the spiral in
 * Spirals. CollectLinesToSpirals reverses that swap by finding each spiral's span through its
 * start and end line guids and rebuilding its curve from the lines, so the guid links must survive
 * any edits made in between. OrderCurves keeps the list only when the curves form one ordered
 * group; otherwise it empties the list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONCurveFactoryNS;
using InsertCivilData.IoC;
using InsertCivilData.Static;
using InsertCivilData.Properties;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public class AlignmentGeometry
    {
        private readonly IJSONCurveFactory _jsonCurveFactory;

        public AlignmentGeometry()
        {
            Spirals = new List<JSONCurve>();
        }

        /// <summary>
        /// When isTag is false the tag is null, and WriteJson then leaves it out of the output;
        /// when true, an empty tag is written.
        /// </summary>
        internal AlignmentGeometry(IMultiCurve multiCurve, bool isTag)
        {
            _jsonCurveFactory = IoCContainer.ResolveMain<IJSONCurveFactory>();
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
            // ToList copies the list, so later edits to curves do not change the caller's list.
            curves = horizontalCurves.ToList();
            Spirals = new List<JSONCurve>();
        }

        [Group(JsonGroupType.String)]
        public string tag { get; set; }

        [Group(JsonGroupType.Curves)]
        public List<JSONCurve> curves { get; set; }

        [Group(JsonGroupType.ParamRange)]
        public Range range { get; set; }

        [Group(JsonGroupType.Spirals)]
        public List<JSONCurve> Spirals { get; set; }

        private List<JSONCurve> GetCurves(IMultiCurve multiCurve)
        {
            return multiCurve.GetCivilCurves().Select(GetJSONCurvesFromCurve)
                .ToList();
        }

        private JSONCurve GetJSONCurvesFromCurve(CivilCurve curve)
        {
            return _jsonCurveFactory.Create(curve);
        }

        /// <summary>
        /// Spirals is reset first and then refilled. For example, [line A, spiral S, line B], with
        /// S tessellated into three lines, becomes [A, l1, l2, l3, B], and Spirals becomes [S].
        /// </summary>
        public void TessellateSpiralsToLines()
        {
            Spirals = new List<JSONCurve>();
            List<JSONSpiral> spiralsCurves = curves.OfType<JSONSpiral>().ToList();
            foreach (JSONSpiral spiralCurve in spiralsCurves)
            {
                IList<JSONCurve> tessellates = spiralCurve.TessellateToLines();
                int spiralIndex = curves.IndexOf(spiralCurve);
                curves.RemoveAt(spiralIndex);
                curves.InsertRange(spiralIndex, tessellates);
                Spirals.Add(spiralCurve);
            }
        }

        /// <summary>
        /// Each spiral's span runs from its start line to its end line inclusive; start index 1 and
        /// end index 3 give a count of 3. Indices are found again by guid for each spiral, so
        /// earlier replacements do not shift later spans. Non-line items inside a span are dropped,
        /// and Spirals must hold only JSONSpiral objects or Cast throws.
        /// </summary>
        public void CollectLinesToSpirals()
        {
            List<JSONSpiral> spirals = Spirals.Cast<JSONSpiral>().ToList();
            foreach (var spiral in spirals)
            {
                var startLine = curves.FirstOrDefault(x => x.guid.Equals(spiral.StartLineGuid));
                int startLineIndex = curves.IndexOf(startLine);
                var endLine = curves.FirstOrDefault(x => x.guid.Equals(spiral.EndLineGuid));
                int countCurves = curves.IndexOf(endLine) - startLineIndex + 1;
                var range = curves.GetRange(startLineIndex, countCurves);
                var lineCurves = range.OfType<JSONLine>().ToList();

                curves.RemoveRange(startLineIndex, countCurves);

                Curve curve = CollectCurveFromLines(lineCurves);
                spiral.SetCurve(curve);
                curves.Insert(startLineIndex, spiral);
            }
        }

        private Curve CollectCurveFromLines(List<JSONLine> lineCurves)
        {
            // Each line runs from its position to position plus direction. The start of every
            // line, plus the end of the last one, gives n+1 points for n lines (3 lines give 4
            // points). At least one line is needed.
            var lines = lineCurves.Select(s => Line.CreateBound(s.position.ToXYZ(), s.position.ToXYZ() + s.direction.ToXYZ()))
                .ToList();
            var endPoints = lines.Select(s => s.GetEndPoint(0)).ToList();
            endPoints.Add(lines.LastOrDefault().GetEndPoint(1));
            // The false argument makes the spline non-periodic, so it runs from the first point to
            // the last without closing.
            return HermiteSpline.Create(endPoints, false);
        }

        /// <summary>
        /// Only curves are transformed; spirals kept in Spirals by tessellation are left as they
        /// are, and the same holds for Scale.
        /// </summary>
        public void SetTransform(Transform transform)
        {
            foreach (var curve in curves)
            {
                curve.SetTransform(transform);
            }
        }

        public void Scale(double scaleFactor)
        {
            foreach (JSONCurve curve in curves)
            {
                curve.Scale(scaleFactor);
            }
        }

        public void OrderCurves()
        {
            // Each JSONCurve is keyed by the Revit curve it returns, so GetCurve must return a
            // distinct object for each one, or ToDictionary throws on the duplicate.
            Dictionary<Curve, JSONCurve> dict = curves.ToDictionary(x => x.GetCurve(), x => x);
            List<Curve> ordered = dict.Select(s => s.Key).ToList();

            IList<IList<Curve>> pieces = new GeomUtils().OrderCurves(ordered);

            // Any result other than exactly one group empties the curve list; a single group is
            // mapped back through dict to reorder the JSONCurves.
            if (pieces.Count != 1)
            {
                SetInvalidCurves();
                return;
            }

            curves = pieces[0].Select(s => dict[s]).ToList();
        }

        private void SetInvalidCurves()
        {
            curves = new List<JSONCurve>();
        }
    }
}
