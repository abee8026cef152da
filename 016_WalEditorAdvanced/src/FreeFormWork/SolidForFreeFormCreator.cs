/*
 * Builds a Revit solid from a trapezoid point list and its mirror list. It turns the lists into
 * face data, creates a temporary tessellated DirectShape and reads its solid. Before that, it can
 * drop points lying too close to a neighbour and can run RakingAndTriangleTransformationIfNeed to
 * remove points whose blocks fail. Once the solid has been read, the temporary shape is deleted in
 * a committed transaction. The Draw methods turn triangle faces into iCurve text.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WalEditorAdvanced.FreeFormWork
{
    internal static class SolidForFreeFormCreator
    {
        /// <summary>
        /// Returns false with a null solid when no shape can be created; otherwise it returns
        /// whether a solid was read. Both point lists may be shortened in place.
        /// </summary>
        internal static bool Run(Document doc, List<XYZ> pointsTrapecia, List<XYZ> pointsMirror, double width, IRectangleToTwoTriangle rectangleToTwoTriangle, out Solid solid1, bool needRaking = false, bool needTriangleTransformation = false)
        {
            if(needTriangleTransformation)
                DeleteWrongPoints(ref pointsTrapecia, ref pointsMirror);

            var data = DirectShapeFreeForm.CreateDataForFreeFormWhitoutSeptum(pointsTrapecia, pointsMirror, width, rectangleToTwoTriangle);

            if(needRaking)
            {
                RakingAndTriangleTransformationIfNeed.Run(doc, pointsTrapecia, pointsMirror, width, data, rectangleToTwoTriangle);
                // The raking pass trims the point lists but does not hand back its faces, so they
                // are rebuilt here from the trimmed lists.
                data = DirectShapeFreeForm.CreateDataForFreeFormWhitoutSeptum(pointsTrapecia, pointsMirror, width, rectangleToTwoTriangle);
            }



            var createDirectShape = DirectShapeFreeForm.CreateTessellatedShape(doc, data);

            if (createDirectShape == null)
            {
                solid1 = null;
                return false;
            }

            var isGood = Fn.TryGetSolid(createDirectShape, out solid1);
            var trans = new VTransaction(doc, "Delete TECH");
            trans.Start();
            doc.Delete(createDirectShape.Id);
            trans.Commit();

            if (isGood == false)
            {
                // The retry drops faces that have no points and builds the shape again from the
                // rest.
                data = data.Where(i => i.Count != 0).ToList();

                createDirectShape = DirectShapeFreeForm.CreateTessellatedShape(doc, data);
                // createDirectShape is checked for null here, as in the first attempt.
                if (createDirectShape == null)
                {
                    solid1 = null;
                    return false;
                }
                isGood = Fn.TryGetSolid(createDirectShape, out solid1);
                var trans1 = new VTransaction(doc, "Delete TECH");
                trans1.Start();
                doc.Delete(createDirectShape.Id);
                trans1.Commit();
            }

            return isGood;
        }

        /// <summary>
        /// Removes the index reported for either list from both lists, which keeps them paired, and
        /// recurses until neither list reports a point.
        /// </summary>
        private static void DeleteWrongPoints(ref List<XYZ> pointsTrapecia, ref List<XYZ> pointsMirror)
        {
            var id = GetWrongPointId(pointsTrapecia);
            if(id != -1)
            {
                pointsTrapecia.RemoveAt(id);
                pointsMirror.RemoveAt(id);
                DeleteWrongPoints(ref pointsTrapecia, ref pointsMirror);
            }

            id = GetWrongPointId(pointsMirror);
            if (id != -1)
            {
                pointsTrapecia.RemoveAt(id);
                pointsMirror.RemoveAt(id);
                DeleteWrongPoints(ref pointsTrapecia, ref pointsMirror);
            }
        }

        /// <summary>
        /// Returns an index to remove, or -1 for none. It finds the shortest 3D segment, starting
        /// from the Fn.Z00 distance between points 0 and 1, and does nothing if that is over 0.037.
        /// Otherwise it moves the segment's start point (point 1 when the start is 0) onto the arc
        /// through it and its neighbours. It returns that index when the moved point, after Fn.Z00,
        /// lies within 0.05 of a neighbour. The move stays in the list even when -1 is returned.
        /// </summary>
        private static int GetWrongPointId(List<XYZ> points)
        {
            if (points.Count <= 2)
                return -1;

            int zeroPos = 0;

            double minDist = Fn.Z00(points[0]).DistanceTo(Fn.Z00(points[1]));
            for (int i = 0; i < points.Count - 1; i++)
            {
                var dist = points[i].DistanceTo(points[i + 1]);

                if (minDist > dist)
                {
                    minDist = dist;
                    zeroPos = i;
                }
            }
            if (minDist > 0.037)
                return -1;

            if(zeroPos != 0)
            {
                var arc = Arc.Create(points[zeroPos - 1], points[zeroPos + 1], points[zeroPos]);
                points[zeroPos] = arc.Tessellate()[arc.Tessellate().Count - 2];
                if (Fn.Z00(points[zeroPos - 1]).DistanceTo(Fn.Z00(points[zeroPos])) < 0.05 || Fn.Z00(points[zeroPos + 1]).DistanceTo(Fn.Z00(points[zeroPos])) < 0.05 )
                {
                    return zeroPos;
                }
            }
            else
            {
                var arc = Arc.Create(points[0], points[2], points[1]);
                points[1] = arc.Tessellate()[arc.Tessellate().Count - 2];
                if (Fn.Z00(points[0]).DistanceTo(Fn.Z00(points[1])) < 0.05 || Fn.Z00(points[2]).DistanceTo(Fn.Z00(points[1])) < 0.05)
                {
                    return 1;
                }
            }

            return -1;
        }

        /// <summary>
        /// Concatenates Draw for each face index from 'from' up to, but not including, 'to'.
        /// </summary>
        internal static string Draw(List<List<XYZ>> data, int from, int to)
        {
            string res = string.Empty;
            for (int i = from; i < to; i++)
            {
                res += Draw(data, i);
            }

            return res;
        }

        /// <summary>
        /// Writes the three edges of triangle id as CurveWatching text, one per line; the face
        /// needs at least three points.
        /// </summary>
        internal static string Draw(List<List<XYZ>> data, int id)
        {
            iCurve iCurve1 = new iCurve(data[id][0], data[id][1], (Document)null, 1.0 / 10000.0);
            iCurve iCurve2 = new iCurve(data[id][1], data[id][2], (Document)null, 1.0 / 10000.0);
            iCurve iCurve3 = new iCurve(data[id][2], data[id][0], (Document)null, 1.0 / 10000.0);
            return iCurve1.CurveWatching() + System.Environment.NewLine + iCurve2.CurveWatching() + System.Environment.NewLine + iCurve3.CurveWatching() + System.Environment.NewLine;
        }
    }
}
