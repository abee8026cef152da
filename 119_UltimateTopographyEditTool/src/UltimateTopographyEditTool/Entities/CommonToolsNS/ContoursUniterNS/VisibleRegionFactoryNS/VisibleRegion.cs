/*
 * Holds three points, an origin plus a positive and a negative point, exactly as passed in, and
 * exposes them through read-only properties. It makes no check for null or for where the points
 * lie.
 */
using Autodesk.Revit.DB;


namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleRegionFactoryNS
{
    public class VisibleRegion
    {
        private readonly XYZ _point;
        private readonly XYZ _positivePoint;
        private readonly XYZ _negativePoint;


        public VisibleRegion(XYZ point, XYZ positivePoint, XYZ negativePoint)
        {
            _point = point;
            _positivePoint = positivePoint;
            _negativePoint = negativePoint;
        }


        public XYZ Origin => _point;


        public XYZ PositivePoint => _positivePoint;


        public XYZ NegativePoint => _negativePoint;
    }
}
