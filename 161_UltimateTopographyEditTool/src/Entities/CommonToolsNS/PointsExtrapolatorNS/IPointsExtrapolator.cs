/*
 * Declares three point queries, each returning an XYZ list. One works from curves and faces, one
 * from points and meshes, and GetPoints takes curves, faces and meshes together.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.PointsExtrapolatorNS
{
    internal interface IPointsExtrapolator
    {
        IList<XYZ> GetPointsForExtrapolating(
            IList<Curve> curves, IList <Face> faces);

        IList<XYZ> GetExtrapolatedPointsFromPoints(
            IList<XYZ> points, IList <Mesh> meshes);

        IList<XYZ> GetPoints(
            IList<Curve> curves, IList<Face> faces, IList<Mesh> meshes);
    }
}
