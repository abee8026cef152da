/*
 * Turns paired left and right point rows plus a height value into lists of triangles, and then
 * into a Revit DirectShape. Each CreateDataForFreeForm... method walks consecutive lft/rght pairs.
 * It forms four-point quads from the points and from their Fn.ZUpp(…, upp) counterparts, plus a
 * quad at each end, and hands every quad to Add3D. Add3D splits each quad through the
 * IRectangleToTwoTriangle held in a static field, so a Create... method must set that field before
 * any Add3D call. CreateTessellatedShape then turns every triangle into a face and builds the
 * shape inside one transaction.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using VSTOTransaction = VTransaction;

namespace WalEditorAdvanced.FreeFormWork;

internal class DirectShapeFreeForm
{
    /// <summary>
    /// Splitter read by Add3D(List). It stays set after a Create... call returns, so a later Add3D
    /// uses whichever splitter was passed last.
    /// </summary>
    private static IRectangleToTwoTriangle _IRectangleToTwoTriangle;

    /// <summary>
    /// rght is read at the same indices as lft, so it needs at least as many points. With fewer
    /// than two lft points the loop never runs and an empty list is returned. Every quad becomes
    /// two triangles: for lft.Count = 3 the loop adds 1 + 4 + 4 + 1 = 10 quads, giving 20
    /// triangles.
    /// </summary>
    internal static List<List<XYZ>> CreateDataForFreeFormWhitoutSeptumNEW(
        List<XYZ> lft,
        List<XYZ> rght,
        double upp,
        IRectangleToTwoTriangle RTTT)
    {
        _IRectangleToTwoTriangle = RTTT;
        var lstDataOfRectangles = new List<List<XYZ>>();
        var pts = new List<XYZ>();

        //Создаем SolidsData, из которого в дальнейшем будут создаваться двигающиеся Тесселейшены
        for (var i = 0; i < lft.Count - 1; i++)
        {
            // Start cap, added once at the first pair across lft[0] and rght[0].
            if (i == 0) Add3D(Fn.ZUpp(lft[i], upp), lft[i], rght[i], Fn.ZUpp(rght[i], upp), ref lstDataOfRectangles);

            // Quad spanning pair i to pair i + 1 on the given points. The next three calls add the
            // lft side, the rght side and the quad of Fn.ZUpp points for the same span.
            Add3D(lft[i], lft[i + 1], rght[i + 1], rght[i], ref lstDataOfRectangles);
            Add3D(lft[i], lft[i + 1], Fn.ZUpp(lft[i + 1], upp), Fn.ZUpp(lft[i], upp), ref lstDataOfRectangles);
            Add3D(rght[i], rght[i + 1], Fn.ZUpp(rght[i + 1], upp), Fn.ZUpp(rght[i], upp), ref lstDataOfRectangles);
            Add3D(Fn.ZUpp(lft[i], upp), Fn.ZUpp(lft[i + 1], upp), Fn.ZUpp(rght[i + 1], upp), Fn.ZUpp(rght[i], upp),
                ref lstDataOfRectangles);
            // i == lft.Count - 2 is the last iteration, so the closing cap at the final pair is
            // added exactly once.
            if (i == lft.Count - 2)
                Add3D(lft[i + 1], Fn.ZUpp(lft[i + 1], upp), Fn.ZUpp(rght[i + 1], upp), rght[i + 1],
                    ref lstDataOfRectangles);
        }

        return lstDataOfRectangles;
    }

    internal static List<List<XYZ>> CreateDataForFreeFormWhitoutSeptum(
        List<XYZ> lft,
        List<XYZ> rght,
        double upp,
        IRectangleToTwoTriangle RTTT)
    {
        _IRectangleToTwoTriangle = RTTT;
        // Tolerance for treating lft[i] and lft[i + 1] as one position.
        var dstnc = 0.00000001;
        var lstDataOfRectangles = new List<List<XYZ>>();
        var pts = new List<XYZ>();

        for (var i = 0; i < lft.Count - 1; i++)
        {
            Add3D(lft[i], lft[i + 1], rght[i + 1], rght[i], ref lstDataOfRectangles);
            // When the Fn.Z00 forms of lft[i] and lft[i + 1] are closer than dstnc, only the quad
            // between the points themselves is kept for that span. Its sides, its Fn.ZUpp quad and
            // any end cap falling on this i are not added.
            if (Fn.Z00(lft[i]).DistanceTo(Fn.Z00(lft[i + 1])) < dstnc) continue;
            //Создаем SolidsData, из которого в дальнейшем будут создаваться двигающиеся Тесселейшены
            if (i == 0) Add3D(Fn.ZUpp(lft[i], upp), lft[i], rght[i], Fn.ZUpp(rght[i], upp), ref lstDataOfRectangles);

            Add3D(lft[i], lft[i + 1], Fn.ZUpp(lft[i + 1], upp), Fn.ZUpp(lft[i], upp), ref lstDataOfRectangles);
            // The end cap is added before the rght side here, so the triangle order differs from
            // the NEW variant.
            if (i == lft.Count - 2)
                Add3D(lft[i + 1], Fn.ZUpp(lft[i + 1], upp), Fn.ZUpp(rght[i + 1], upp), rght[i + 1],
                    ref lstDataOfRectangles);
            Add3D(rght[i], rght[i + 1], Fn.ZUpp(rght[i + 1], upp), Fn.ZUpp(rght[i], upp), ref lstDataOfRectangles);
            Add3D(Fn.ZUpp(lft[i], upp), Fn.ZUpp(lft[i + 1], upp), Fn.ZUpp(rght[i + 1], upp), Fn.ZUpp(rght[i], upp),
                ref lstDataOfRectangles);
        }

        return lstDataOfRectangles;
    }

    /// <summary>
    /// Packs the four corners in the order given, which is the order the splitter sees, and returns
    /// the same list it was handed.
    /// </summary>
    private static List<List<XYZ>> Add3D(XYZ p1, XYZ p2, XYZ p3, XYZ p4, ref List<List<XYZ>> lstDataOfRectangles)
    {
        Add3D(new List<XYZ> { p1, p2, p3, p4 }, ref lstDataOfRectangles);
        return lstDataOfRectangles;
    }

    /// <summary>
    /// Every triangle uses the single material id found for doc. On success the result is a Generic
    /// Model element created and committed in its own transaction.
    /// </summary>
    internal static DirectShape CreateTessellatedShape(Document doc, List<List<XYZ>> lstDataOfRectangles)
    {
        var tsb = new TessellatedShapeBuilder();
        var materialId = Fn.GetAnyMaterial(doc);
        // true opens the face set as a solid, and all faces go into this one set.
        tsb.OpenConnectedFaceSet(true);

        lstDataOfRectangles.ForEach(delegate(List<XYZ> rctngle)
        {
            var tsf1 = new TessellatedFace(rctngle, materialId);
            tsb.AddFace(tsf1);
        });

        tsb.CloseConnectedFaceSet();
        tsb.Build();
        var tsbResult = tsb.GetBuildResult();
        // The check runs before the transaction starts, so a failed build returns null and leaves
        // the document unchanged.
        if (tsbResult.HasInvalidData) return null;
        var trans1 = new VSTOTransaction(doc, nameof(DirectShapeFreeForm), true);
        trans1.Start();
        var stream = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
        stream.SetShape(tsbResult.GetGeometricalObjects());
        trans1.Commit();
        return stream;
    }

    /// <summary>
    /// The quad is cloned before conversion and each kept triangle after it. Converting must return
    /// at least two lists, and only the first two are kept.
    /// </summary>
    private static void Add3D(List<XYZ> rctngle, ref List<List<XYZ>> lstDataOfRectangles)
    {
        var rectangles = new List<List<XYZ>>();
        rectangles = _IRectangleToTwoTriangle.Converting(Fn.Clone(rctngle));
        lstDataOfRectangles.Add(Fn.Clone(rectangles[0]));
        lstDataOfRectangles.Add(Fn.Clone(rectangles[1]));
    }

    /// <summary>
    /// Splits along the diagonal from corner 0 to corner 2: corners (A, B, C, D) give triangles (A,
    /// B, C) and (A, C, D).
    /// </summary>
    internal static List<List<XYZ>> RectangleToTwoTriangleCHANGETOINTERFACENotUSING(List<XYZ> rectangle)
    {
        var cd = rectangle[0];
        var cu = rectangle[1];
        var uu = rectangle[2];
        var ud = rectangle[3];

        var rectangles = new List<List<XYZ>> //список для двух трейгольников
        {
            new() { cd, cu, uu },
            new() { cd, uu, ud }
        };

        return rectangles;
    }

    /// <summary>
    /// Cuts both input lists in place down to their indices 5 through 8, so each needs at least 9
    /// points. With exactly 9, RemoveRange(9, 0) removes nothing and RemoveRange(0, 5) leaves four
    /// points.
    /// </summary>
    internal static List<List<XYZ>> CreateDataForFreeFormWhitoutSeptumTesting2PrizmNOTUSE(
        List<XYZ> lftPnts,
        List<XYZ> rghtPnts,
        double upp)
    {
        var dstnc = 0.00000001;
        var lstDataOfRectangles = new List<List<XYZ>>();
        var pts = new List<XYZ>();

        lftPnts.RemoveRange(9, lftPnts.Count - 9);
        lftPnts.RemoveRange(0, 5);
        rghtPnts.RemoveRange(9, rghtPnts.Count - 9);
        rghtPnts.RemoveRange(0, 5);

        for (var i = 0; i < lftPnts.Count - 1; i++)
        {
            // For a coincident pair, one block is built over i, i + 1 and i + 2, and i advances
            // twice, so index i + 2 must exist.
            if (Fn.Z00(lftPnts[i]).DistanceTo(Fn.Z00(lftPnts[i + 1])) < dstnc)
            {
                Add3D(Fn.ZUpp(lftPnts[i], upp), Fn.ZUpp(lftPnts[i + 2], upp), Fn.ZUpp(rghtPnts[i + 2], upp),
                    Fn.ZUpp(rghtPnts[i], upp), ref lstDataOfRectangles);
                // The second Fn.ZUpp call here takes the point's own Z value instead of upp.
                Add3D(lftPnts[i], Fn.ZUpp(lftPnts[i], upp), Fn.ZUpp(lftPnts[i + 2], upp),
                    Fn.ZUpp(lftPnts[i + 2], lftPnts[i].Z), ref lstDataOfRectangles);
                Add3D(rghtPnts[i], Fn.ZUpp(rghtPnts[i], upp), Fn.ZUpp(rghtPnts[i + 2], upp),
                    Fn.ZUpp(rghtPnts[i + 2], rghtPnts[i].Z), ref lstDataOfRectangles);
                Add3D(lftPnts[i], lftPnts[i + 1], rghtPnts[i + 1], rghtPnts[i], ref lstDataOfRectangles);
                Add3D(lftPnts[i], lftPnts[i + 1], lftPnts[i + 2], Fn.ZUpp(lftPnts[i + 2], lftPnts[i].Z),
                    ref lstDataOfRectangles);
                Add3D(rghtPnts[i], rghtPnts[i + 1], rghtPnts[i + 2], Fn.ZUpp(rghtPnts[i + 2], rghtPnts[i].Z),
                    ref lstDataOfRectangles);
                Add3D(lftPnts[i + 1], lftPnts[i + 2], rghtPnts[i + 2], rghtPnts[i + 1], ref lstDataOfRectangles);
                i++;
                continue;
            }

            Add3D(lftPnts[i], lftPnts[i + 1], rghtPnts[i + 1], rghtPnts[i], ref lstDataOfRectangles);
            if (Fn.Z00(lftPnts[i]).DistanceTo(Fn.Z00(lftPnts[i + 1])) < dstnc) continue;
            //Создаем SolidsData, из которого в дальнейшем будут создаваться двигающиеся Тесселейшены
            if (i == 0) Add3D(Fn.ZUpp(lftPnts[i], upp), lftPnts[i], rghtPnts[i], Fn.ZUpp(rghtPnts[i], upp), ref lstDataOfRectangles);

            Add3D(lftPnts[i], lftPnts[i + 1], Fn.ZUpp(lftPnts[i + 1], upp), Fn.ZUpp(lftPnts[i], upp), ref lstDataOfRectangles);

            if (i == lftPnts.Count - 2)
                Add3D(lftPnts[i + 1], Fn.ZUpp(lftPnts[i + 1], upp), Fn.ZUpp(rghtPnts[i + 1], upp), rghtPnts[i + 1], ref lstDataOfRectangles);

            Add3D(rghtPnts[i], rghtPnts[i + 1], Fn.ZUpp(rghtPnts[i + 1], upp), Fn.ZUpp(rghtPnts[i], upp), ref lstDataOfRectangles);


            Add3D(Fn.ZUpp(lftPnts[i], upp), Fn.ZUpp(lftPnts[i + 1], upp), Fn.ZUpp(rghtPnts[i + 1], upp), Fn.ZUpp(rghtPnts[i], upp), ref lstDataOfRectangles);
        }

        return lstDataOfRectangles;
    }
}
