/*
 * Records a wall's location curve as numbers and points so it can be written to a string and
 * rebuilt later. The Wall constructor fills in either three arc points or an ellipse's end points,
 * axes, radii and parameters. ToString packs these values into a keyed dictionary through
 * ParameterWork, the string constructor parses them back, and GetCurve recreates an Arc or an
 * Ellipse. In both ToString and GetCurve, a zero xRadius selects the arc case.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WalEditorAdvancedData
{
    internal class WallTracker
    {
        public double thickness, xRadius, yRadius, startParameter, endParameter;
        public List<XYZ> pnts = new List<XYZ>();
        public XYZ center = new XYZ(), xAxis = new XYZ(), yAxis = new XYZ();

        public WallTracker(Wall wall)
        {
            thickness = wall.WallType.Width;
            LocationCurve loc = wall.Location as LocationCurve;
            iCurve icurve = new iCurve(loc.Curve);

            // For an arc only pnts is set and xRadius stays zero, and that zero later marks the
            // value as the arc case.
            if (icurve.isArc())
            { pnts = GeometryHelpers.GetThreeWallPoint(wall); }
            else if (icurve.isEllipse())
            {
                Ellipse el = loc.Curve as Ellipse;
                pnts.Add(icurve.StartPoint());
                pnts.Add(icurve.EndPoint());
                xAxis = el.XDirection;
                yAxis = el.YDirection;
                xRadius = el.RadiusX;
                yRadius = el.RadiusY;
                center = el.Center;
                // Index 0 of GetEndParameter gives the start and index 1 the end of the ellipse's
                // bounded parameter range.
                startParameter = el.GetEndParameter(0);
                endParameter = el.GetEndParameter(1);
            }
        }
        /// <summary>
        /// Reads the text that ToString produced. Only the presence of the center key decides
        /// whether the ellipse fields are read; without it they keep their defaults, so xRadius
        /// stays zero and GetCurve builds an arc.
        /// </summary>
        public WallTracker(string item)
        {
            var dict = ParameterWork.ParseParameters(item);
            dict.TryGetValue(TrackerElementsName.thickness, out var item0);
            thickness = ToDouble(item0);
            dict.TryGetValue(TrackerElementsName.pnts, out var item1);
            // Points are parted by '@', as ToStringXYZ writes them.
            pnts = item1.Split('@').Select(x => x.ToXYZ()).ToList();

            if (dict.TryGetValue(TrackerElementsName.center, out var item2))
            {
                center = item2.ToXYZ();
                dict.TryGetValue(TrackerElementsName.xAxis, out var item3);
                xAxis = item3.ToXYZ();
                dict.TryGetValue(TrackerElementsName.yAxis, out var item4);
                yAxis = item4.ToXYZ();
                dict.TryGetValue(TrackerElementsName.xRadius, out var item5);
                xRadius = ToDouble(item5);
                dict.TryGetValue(TrackerElementsName.yRadius, out var item6);
                yRadius = ToDouble(item6);
                dict.TryGetValue(TrackerElementsName.startParameter, out var item7);
                startParameter = ToDouble(item7);
                dict.TryGetValue(TrackerElementsName.endParameter, out var item8);
                endParameter = ToDouble(item8);
            }
        }
        public Curve GetCurve()
        {
            Curve crv;
            if (xRadius == 0)
            {
                // Arc.Create takes its two ends first and then a point on the arc, so pnts[0] and
                // pnts[2] are the ends and pnts[1] lies between them. This needs pnts in the order
                // GetThreeWallPoint gave.
                crv = Arc.Create(pnts[0], pnts[2], pnts[1]);
            }
            else
            {
                crv = Ellipse.CreateCurve(center, xRadius, yRadius, xAxis, yAxis, startParameter, endParameter);
            }
            return crv;
        }

        private static double ToDouble(string value)
        {
            string decPoint = System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator;
            value = value.Replace(".", decPoint).Replace(",", decPoint);
            var v = System.Convert.ToDouble(value);
            return v;

        }
        public override string ToString()
        {
            Dictionary<string, string> dict;
            // The arc case writes only thickness and points, and leaving out center makes the
            // string constructor skip the ellipse fields.
            if (xRadius == 0)
            {
                dict = new()
                                {
                                        { TrackerElementsName.thickness, "" + thickness },
                                        { TrackerElementsName.pnts, pnts.ToStringXYZ() }
                                };
            }
            else
            {
                dict = new()
                                {
                                        { TrackerElementsName.thickness, "" + thickness },
                                        { TrackerElementsName.pnts, pnts.ToStringXYZ() },
                                        { TrackerElementsName.center, "" + center },
                                        { TrackerElementsName.xAxis, "" + xAxis },
                                        { TrackerElementsName.yAxis, "" + yAxis },
                                        { TrackerElementsName.xRadius, "" +xRadius },
                                        { TrackerElementsName.yRadius, "" +yRadius },
                                        { TrackerElementsName.startParameter, "" +startParameter },
                                        { TrackerElementsName.endParameter, "" +endParameter }
                                };
            }
            return ParameterWork.ToString(dict);
        }
    }
}
