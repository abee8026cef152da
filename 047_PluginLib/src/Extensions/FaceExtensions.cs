/*
 * Approximates a face's centre as the mean of the tessellated points on all its edge loops.
 */
using System.Linq;
using Autodesk.Revit.DB;
using PluginLib.Utils;

namespace PluginLib.Extensions
{
    public static class FaceExtensions
    {
        public static XYZ GetMid(this Face face)
        {
            // Points shared by adjacent edges are merged by their text form. Densely tessellated
            // curved edges still weigh more in the mean than straight ones.
            var allPoints = face.EdgeLoops.CastToList<EdgeArray>()
                .SelectMany(eArr => eArr.Cast<Edge>())
                .SelectMany(ed => ed.Tessellate())
                .DistinctT(pt => pt.ToString()).ToList();

            try
            {
                var x = allPoints.Select(pp => pp.X).Sum() / allPoints.Count;
                var y = allPoints.Select(pp => pp.Y).Sum() / allPoints.Count;
                var z = allPoints.Select(pp => pp.Z).Sum() / allPoints.Count;

                return new XYZ(x, y, z);
            }
            catch
            {
                return (face as PlanarFace)?.Origin;
            }
        }
    }
}
