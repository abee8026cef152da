/*
 * Finds and removes points whose faces fail to form a tessellated Revit solid. It works on face
 * data grouped in blocks of eight. Run asks GetProblemId for a failing block, removes that point
 * index from both the trapezoid and mirror lists, rebuilds the faces through DirectShapeFreeForm
 * and checks again. GetProblemId builds each block as a temporary DirectShape. When that gives no
 * solid, it re-splits the two triangle pairs inside the block along their other diagonals and
 * keeps the re-split triangles in the data if that helps.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;

namespace WalEditorAdvanced.FreeFormWork
{
    internal static class RakingAndTriangleTransformationIfNeed
    {
        /// <summary>
        /// Both point lists shrink in place and stay paired because the same index is removed from
        /// each. The rebuilt faces live only in the local data parameter, so the caller has to
        /// rebuild them from the trimmed lists.
        /// </summary>
        public static void Run(Document doc, List<XYZ> pointsTrapecia, List<XYZ> pointsMirror, double width, List<List<XYZ>> data, IRectangleToTwoTriangle rectangleToTwoTriangle)
        {
            var id = GetProblemId(doc, data);
            while (id != -1)
            {
                // The first and last points are never removed; an end index moves one step inward,
                // so with 5 points an index of 4 becomes 3 and an index of 0 becomes 1.
                if (id == pointsTrapecia.Count - 1)
                    id--;

                if (id == 0)
                    id++;

                pointsTrapecia.RemoveAt(id);
                pointsMirror.RemoveAt(id);

                data = DirectShapeFreeForm.CreateDataForFreeFormWhitoutSeptum(pointsTrapecia, pointsMirror, width, rectangleToTwoTriangle);

                id = GetProblemId(doc, data);
            }
        }

        /// <summary>
        /// Returns a point index for the first block, scanning from the end, that still gives no
        /// solid after re-splitting, or -1 if there is none. Blocks start at Count - 10 and step
        /// back by 8 while the start is above 2. With 34 entries the blocks start at 24, 16 and 8,
        /// and GetPosId maps these to 2, 1 and 0. Blocks that only pass after re-splitting are
        /// written back into data.
        /// </summary>
        private static int GetProblemId(Document doc, List<List<XYZ>> data)
        {

            int lastId = data.Count - 2;
            int endFirstSep = lastId - 8;
            bool isGood = false;

            for(int i = endFirstSep; i > 2; i -= 8)
            {
                var temp = data.GetRange(i, 8);

                DirectShape createDirectShape = DirectShapeFreeForm.CreateTessellatedShape(doc, temp);

                Solid gg;
                if (createDirectShape != null)
                    isGood = Fn.TryGetSolid(createDirectShape, out gg);

                if (createDirectShape == null || isGood == false)
                {
                    if (createDirectShape != null)
                        DeleteDirectShape(doc, createDirectShape);

                    // Only the pairs at offsets 2–3 and 4–5 are re-split; offsets 0, 1, 6 and 7
                    // stay as they are.
                    var res = MergeAndReplaceTrianglesToRectangle(temp);
                    createDirectShape = DirectShapeFreeForm.CreateTessellatedShape(doc, res);
                    if (createDirectShape == null)
                        return GetPosId(i);

                    isGood = Fn.TryGetSolid(createDirectShape, out gg);
                    DeleteDirectShape(doc, createDirectShape);
                    if (isGood == false)
                        return GetPosId(i);

                    // The coordinates are overwritten inside the existing point lists, so the
                    // re-split faces persist in data.
                    ReplaceTriangles(data, i, res);
                }
                else
                {
                    DeleteDirectShape(doc, createDirectShape);
                }
            }

            return -1;
        }

        /// <summary>
        /// Replaces each of the pairs at offsets 2–3 and 4–5 with one four-point face, so data
        /// shrinks by two entries and every later index shifts down by two.
        /// </summary>
        private static void MergeTrianglesInPlace(int endFirstSep, List<List<XYZ>> data)
        {
            var first = MergeTriangles(data[endFirstSep + 2], data[endFirstSep + 3]);
            var second = MergeTriangles(data[endFirstSep + 4], data[endFirstSep + 5]);
            data.RemoveRange(endFirstSep + 2, 4);
            data.Insert(endFirstSep + 2, first);
            data.Insert(endFirstSep + 3, second);
        }

        /// <summary>
        /// Joins two triangles that share an edge into a quad ordered shared, unshared, shared,
        /// unshared. For ABC and ACD it returns A, B, C, D. Without two shared and two unshared
        /// vertices, the indexing throws.
        /// </summary>
        public static List<XYZ> MergeTriangles(List<XYZ> tri1, List<XYZ> tri2)
        {
            var commonP = GetCommonPoint(tri1, tri2);

            var unCommonPt = new List<XYZ>();
            foreach (var item in tri1)
            {
                if (item.DistanceTo(commonP[0]) > 1e-9 && item.DistanceTo(commonP[1]) > 1e-9)
                {
                    unCommonPt.Add(item);
                }
            }

            foreach (var item in tri2)
            {
                if (item.DistanceTo(commonP[0]) > 1e-9 && item.DistanceTo(commonP[1]) > 1e-9 && unCommonPt.Contains(item) == false)
                {
                    unCommonPt.Add(item);
                }
            }

            return new List<XYZ>() { commonP[0], unCommonPt[0],  commonP[1], unCommonPt[1] };

        }

        /// <summary>
        /// Runs the same scan as GetProblemId, but a failing block at i reports GetPosId(i + 8). A
        /// failure at 24 therefore gives 3 rather than 2.
        /// </summary>
        private static int GetProblemIdSeparately(Document doc, List<List<XYZ>> data)
        {
            int lastId = data.Count - 2 - 8;
            for (int i = lastId; i > 2; i -= 8)
            {
                var temp = data.GetRange(i, 8);

                DirectShape createDirectShape = DirectShapeFreeForm.CreateTessellatedShape(doc, temp);

                if (createDirectShape == null)
                {
                    var res = MergeAndReplaceTrianglesToRectangle(temp);
                    createDirectShape = DirectShapeFreeForm.CreateTessellatedShape(doc, res);
                    if (createDirectShape == null)
                        return GetPosId(i + 8);

                    var isGoodY = Fn.TryGetSolid(createDirectShape, out Solid gg_);
                    DeleteDirectShape(doc, createDirectShape);
                    if (isGoodY == false)
                        return GetPosId(i + 8);

                    ReplaceTriangles(data, i, res);
                    continue;
                }

                var isGood = Fn.TryGetSolid(createDirectShape, out Solid gg);
                DeleteDirectShape(doc, createDirectShape);

                if (isGood == false)
                {
                    var res = MergeAndReplaceTrianglesToRectangle(temp);
                    createDirectShape = DirectShapeFreeForm.CreateTessellatedShape(doc, res);
                    if (createDirectShape == null)
                        return GetPosId(i + 8);

                    var isGoodY = Fn.TryGetSolid(createDirectShape, out Solid gg_);
                    DeleteDirectShape(doc, createDirectShape);
                    if (isGoodY == false)
                        return GetPosId(i + 8);

                    ReplaceTriangles(data, i, res);
                    continue;
                }
            }

            return -1;
        }

        /// <summary>
        /// Copies the eight faces of res, point by point, into the eight entries starting at
        /// endFirstSep, keeping the target list objects.
        /// </summary>
        private static void ReplaceTriangles(List<List<XYZ>> data, int endFirstSep, List<List<XYZ>> res)
        {
            CopyData(endFirstSep, data, res[0]);
            CopyData(endFirstSep + 1, data, res[1]);
            CopyData(endFirstSep + 2, data, res[2]);
            CopyData(endFirstSep + 3, data, res[3]);
            CopyData(endFirstSep + 4, data, res[4]);
            CopyData(endFirstSep + 5, data, res[5]);
            CopyData(endFirstSep + 6, data, res[6]);
            CopyData(endFirstSep + 7, data, res[7]);
        }

        private static void DeleteDirectShape(Document doc, DirectShape directShape)
        {
            var trans = new VTransaction(doc, "de");
            trans.Start();
            doc.Delete(directShape.Id);
            trans.Commit();
        }

        /// <summary>
        /// Always returns eight faces. Entries 0, 1, 6 and 7 are kept, and the pairs 2–3 and 4–5
        /// are replaced by GetQuadFromTriangles.
        /// </summary>
        private static List<List<XYZ>> MergeAndReplaceTrianglesToRectangle(List<List<XYZ>> pointss)
        {
            var result = new List<List<XYZ>>()
            {
               pointss[0],
               pointss[1]
            };

            result.AddRange(GetQuadFromTriangles(pointss[2], pointss[3]));
            result.AddRange(GetQuadFromTriangles(pointss[4], pointss[5]));
            result.Add(pointss[6]);
            result.Add(pointss[7]);

            return result;
        }

        /// <summary>
        /// Converts a block start to a point index by integer division: (24 - 2) / 8 = 2, and (8 -
        /// 2) / 8 = 0.
        /// </summary>
        private static int GetPosId(int lastId)
        {
            return (lastId - 2) / 8;
        }

        /// <summary>
        /// The loop runs over the target's count, so source needs at least that many points; any
        /// extra source points are ignored.
        /// </summary>
        internal static void CopyData(int where, List<List<XYZ>> datas, List<XYZ> source)
        {
            for (int i = 0; i < datas[where].Count; i++)
            {
                datas[where][i] = new XYZ(source[i].X, source[i].Y, source[i].Z);
            }
        }

        /// <summary>
        /// Collects points of list1 lying within 1e-8 of any point of list2, in list1's order. A
        /// point that matches two points of list2 is added twice.
        /// </summary>
        internal static List<XYZ> GetCommonPoint(List<XYZ> list1, List<XYZ> list2)
        {
            double ret = 0.00000001;

            List<XYZ> st = new List<XYZ>();
            for (int i = 0; i < list1.Count; i++)
            {
                for (int j = 0; j < list2.Count; j++)
                {
                    if (list1[i].DistanceTo(list2[j]) < ret)
                    {
                        st.Add(list1[i]);
                    }
                }
            }

            return st;
        }

        /// <summary>
        /// Re-splits the quad formed by two edge-sharing triangles along its other diagonal. For
        /// ABC and ACD the shared points are A and C, and the result is ABD and CBD.
        /// </summary>
        internal static List<List<XYZ>> GetQuadFromTriangles(List<XYZ> list1, List<XYZ> list2)
        {
            List<List<XYZ>> Ret = new List<List<XYZ>>();
            List<XYZ> st = GetCommonPoint(list1, list2);

            List<XYZ> un = new List<XYZ>();
            foreach (var item in list1)
            {
                if (item.DistanceTo(st[0]) > 1e-9 && item.DistanceTo(st[1]) > 1e-9)
                {
                    un.Add(item);
                }
            }

            foreach (var item in list2)
            {
                if (item.DistanceTo(st[0]) > 1e-9 && item.DistanceTo(st[1]) > 1e-9 && un.Contains(item) == false)
                {
                    un.Add(item);
                }
            }

            List<XYZ> n1 = new List<XYZ>();
            n1.Add(st[0]);
            n1.Add(un[0]);
            n1.Add(un[1]);

            List<XYZ> n2 = new List<XYZ>();
            n2.Add(st[1]);
            n2.Add(un[0]);
            n2.Add(un[1]);

            Ret.Add(n1);
            Ret.Add(n2);

            return Ret;
        }



        /// <summary>
        /// Returns -1, and any index above Count - 3, unchanged. Otherwise it compares Fn.GetTrend
        /// over the segments id-1→id, id→id+1 and id+1→id+2. It moves id forward by one when the
        /// first trend differs and the last two agree. It needs id ≥ 1.
        /// </summary>
        private static int CorrectId(List<XYZ> points, int id)
        {
            if (id == -1)
                return id;

            if (id > points.Count - 3)
            {
                return id;
            }

            var p1 = Fn.GetTrend(points[id - 1], points[id]);
            var p2 = Fn.GetTrend(points[id], points[id + 1]);
            var p3 = Fn.GetTrend(points[id + 1], points[id + 2]);

            if (p1 != p2 && p2 == p3)
                id = id + 1;

            return id;
        }
    }
}
