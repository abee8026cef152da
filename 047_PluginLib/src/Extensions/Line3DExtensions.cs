/*
 * Converts a MathNet Line3D into a bound Revit Line through the ToXyz point conversion.
 */
using Autodesk.Revit.DB;
using MathNet.Spatial.Euclidean;

namespace PluginLib.Extensions
{
    public static class Line3DExtensions
    {
        public static Line ToLine(this Line3D ln)
        {
            var res = Line.CreateBound(ln.StartPoint.ToXyz(), ln.EndPoint.ToXyz());
            return res;
        }
    }
}
