/*
 * Records a point on a sketch curve: the curve element's id, the raw (non-normalized) curve
 * parameter, the position evaluated there and passed through SetElevation with the given
 * elevation, and a settable role that starts as Regular.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.StoragesNS.CoordinateSystemStorageNS
{
    internal class SketchCoordinationPoint
    {
        public ElementId CurveElementId { get; }

        public double Param { get; }

        public XYZ Point { get; }
        public SketchPointType PointType { get; set; }

        public SketchCoordinationPoint(CurveElement curveElement, double param, double elevation)
        {
            CurveElementId = curveElement.Id;
            PointType = SketchPointType.Regular;
            Param = param;
            Point = curveElement.GeometryCurve.Evaluate(param, false).SetElevation(elevation);
        }
    }
}
