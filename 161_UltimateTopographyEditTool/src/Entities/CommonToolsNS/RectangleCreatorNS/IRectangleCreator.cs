/*
 * Turns Revit geometry into RTree.Rectangle bounds and RTree indexes. Rectangle overloads cover a
 * curve, curves, a point, points, a mesh triangle, faces, UVs and a UVLine. Tree overloads cover
 * curves, points, faces, EnvCrease items and SlabShapeVertex items. Flat variants exist for points
 * and curves. The alias below makes every Rectangle in this file mean RTree.Rectangle.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

using RTree;
using Rectangle = RTree.Rectangle;

using UltimateTopographyEditTool.Entities.CommonToolsNS.CreaseManagerNS;
using UltimateTopographyEditTool.Entities.FacesAdderNS.FaceSubAreaAnalyserNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RectangleCreatorNS
{
    internal interface IRectangleCreator
    {
        /// <summary>
        /// tolerance here is a nullable double that defaults to null. The point overload defaults
        /// to 0.001, and the curve-list overload takes no tolerance at all.
        /// </summary>
        Rectangle GetRectangle(Curve curve, double? tolerance = null);

        Rectangle GetRectangle(IList<Curve> curves);

        Rectangle GetRectangle(XYZ point, double tolerance = 0.001);

        Rectangle CreateRectangleFromPoints(IList<XYZ> points);

        Rectangle GetRectangle(MeshTriangle meshTriangle);

        Rectangle GetRectangle(IList<Face> faces);

        Rectangle GetRectangle(IList<UV> uvs);

        /// <summary>
        /// This is the only member returning a Revit Outline rather than an RTree type.
        /// </summary>
        Outline GetOutlineForPoints(IList<XYZ> points);

        Rectangle GetRectangle(UVLine meshTriangle);

        RTree<Curve> GetTree(IList<Curve> toList, double tolerance = 0.001);

        RTree<XYZ> GetTree(IList<XYZ> points, double tolerance = 0.001);

        RTree<Face> GetTree(IList<Face> faces);

        RTree<XYZ> GetFlatTree(IList<XYZ> points, double tolerance = 0.001);

        RTree<Curve> GetFlatTree(IList<Curve> curves, double tolerance = 0.001);

        Rectangle GetFlatRectangle(XYZ point, double tolerance = 0.001);

        Rectangle GetFlatRectangle(Curve curve, double tolerance = 0.001);

        Rectangle GetFlatRectangle(IList<XYZ> points, double tolerance = 0.001);

        RTree<EnvCrease> GetTree(IList<EnvCrease> creases);

        /// <summary>
        /// Unlike the other GetTree overloads, the SlabShapeVertex one has no default tolerance, so
        /// every caller must pass one.
        /// </summary>
        RTree<SlabShapeVertex> GetTree(IList<SlabShapeVertex> slabShapeVertices, double tolerance);
    }
}
