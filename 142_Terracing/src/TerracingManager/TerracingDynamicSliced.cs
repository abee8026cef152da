/*
 * Slices a floor's top faces or a topography surface into horizontal bands of height
 * TerracingSettings.Step, running from the lowest to the highest vertex. For each band, a copy of
 * the merged mesh is cut by two planes, and its boundary loops are projected to XY. The loops are
 * then unioned with Clipper in scaled integer coordinates and turned back into closed Revit curve
 * loops at the band's bottom height. These loops are cleaned, simplified, reversed, filtered by
 * area, optionally offset by Overlapping, and handed to BuildDynamicMesh to create floors, roofs
 * or ceilings. All of this runs inside one transaction group, which is rolled back when there is
 * no mesh and assimilated at the end.
 */
using g3;
using ClipperLib;
using Terracing.Settings;
using System.Collections.Generic;
using System.Linq;
using System;
using Autodesk.Revit.DB;

using Terracing.CurveFunctions;
using Terracing.Entities;
using Terracing.Build;
using Terracing.Common;
using Terracing.Geometry;
using Terracing.Entities.Points;
using Terracing.Tools;
using Autodesk.Revit.DB.Architecture;
using ClipperClipType = ClipperLib.ClipType;

namespace Terracing.TerracingManager
{
    class TerracingDynamicSliced
    {
        /// <summary>
        /// i advances by TerracingSettings.Step on both ways an iteration can finish, so Step must
        /// be positive or the band loop never ends.
        /// </summary>
        public static void Terracing(Element sourceElement)
        {
            using (var tg = new TransactionGroup(GlobalVars.Doc))
            {
                tg.Start(MLService.Translate("titleTerracingSlope"));

                //Триангуляция контура
                var triangulateMeshes = new List<Mesh>();
                // Only Floor and TopographySurface are handled. Any other element leaves
                // triangulateMeshes empty and ends at the rollback below.
                if (sourceElement is Floor)
                {
                    var floor = sourceElement as Floor;
                    var facesSource = GeometryFunctions.GetTopFaces(floor);
                    triangulateMeshes = GeometryFunctions.GetTriangulateMeshes(facesSource, 0.75);
                }
                else if (sourceElement is TopographySurface)
                {
                    var surface = sourceElement as TopographySurface;
                    triangulateMeshes = GeometryFunctions.GetTriangulateMeshes(surface);
                }
                var sourceDMeshes = triangulateMeshes.Select(x => x.CreateD3Mesh()).Select(x => new DMesh3(x, true)).ToList();
                // An empty conversion means there is nothing to slice, so the whole group is
                // undone.
                if (sourceDMeshes.Count.Equals(0))
                {
                    tg.RollBack();
                    return;
                }

                //Получение гипсометрических высот
                var minHeight = double.MaxValue;
                // The extremes across all meshes set the band range; for example, vertices from
                // 10.2 to 13.9 with Step 1 give bands starting at 10.2, 11.2, 12.2 and 13.2.
                var maxHeight = double.MinValue;
                foreach (var mesh in triangulateMeshes)
                {
                    var localMinHeight = mesh.Vertices.Min(x => x.Z);
                    if (localMinHeight < minHeight) minHeight = localMinHeight;
                    var localMaxHeight = mesh.Vertices.Max(x => x.Z);
                    if (localMaxHeight > maxHeight) maxHeight = localMaxHeight;
                }
                minHeight = Math.Round(minHeight, 9);
                maxHeight = Math.Round(maxHeight, 9);

                //Создание единого дин. меша
                var unionMesh = new DMesh3(true);
                // All pieces are merged into one mesh so each band is cut across every face at
                // once; a piece whose Append throws is silently left out.
                foreach (var m in triangulateMeshes)
                {
                    var sourceDMesh = m.CreateD3Mesh();
                    try
                    {
                        MeshEditor.Append(unionMesh, sourceDMesh);
                    }
                    catch
                    {
                        //ignore
                    }
                }

                //Секутся пересечения
                for (var i = minHeight; i < maxHeight;)
                {
                    // Each band works on a fresh copy, so unionMesh stays whole for the next band.
                    var copyUnionMesh = new DMesh3(unionMesh, true);

                    // The two cuts, with opposite normals at z = i and z = i + Step, trim the copy
                    // to the slab between those heights.
                    var bottommeshPlaneCut = new MeshPlaneCut(copyUnionMesh,
                        new Vector3d(0, 0, i),
                        new Vector3d(0, 0, -1));
                    bottommeshPlaneCut.Cut();

                    // The second argument makes a compacted copy, so later loop extraction sees
                    // only live vertices.
                    copyUnionMesh = new DMesh3(copyUnionMesh, true);
                    var topmeshPlaneCut = new MeshPlaneCut(copyUnionMesh,
                        new Vector3d(0, 0, i + TerracingSettings.Step),
                        new Vector3d(0, 0, 1));
                    topmeshPlaneCut.Cut();

                    //Создание границ пересечения
                    copyUnionMesh = new DMesh3(copyUnionMesh, true);

                    // The open edges of the slab include the two cut lines and any original
                    // outline edges lying inside the band.
                    var edgeLoops = new MeshBoundaryLoops(copyUnionMesh, true).ToList();

                    var loopsXYZ = edgeLoops.Select(x => x.Vertices.Select(p => copyUnionMesh.GetVertex(p).ToXYZ()).ToList()).ToList();


                    const int simplificationTolerance = 4;
                    // With 4 decimals the multiplier is 10^5, so X = 12.345678 rounds to 12.3457
                    // and becomes 1234570; Z is dropped here, projecting every loop onto XY.
                    var multiplierTolerance = (long)Math.Pow(10, simplificationTolerance + 1);
                    var convertedLoops = new List<List<IntPoint>>();

                    foreach (var loopXYZ in loopsXYZ)
                    {
                        var loop = new List<IntPoint>();
                        foreach (var p in loopXYZ)
                        {
                            var x = (long)(Math.Round(p.X, simplificationTolerance) * multiplierTolerance);
                            var y = (long)(Math.Round(p.Y, simplificationTolerance) * multiplierTolerance);
                            loop.Add(new IntPoint(x, y));
                        }
                        convertedLoops.Add(loop);
                    }
                    convertedLoops = convertedLoops.Where(x => x.Count > 0).ToList();

                    // The even-odd union merges overlapping loops, and a region enclosed an even
                    // number of times (such as a loop nested inside another) comes out as a hole.
                    var solution = new PolyTree();
                    var c = new Clipper();
                    c.AddPolygons(convertedLoops, PolyType.ptSubject);
                    c.Execute(ClipperClipType.ctUnion, solution, PolyFillType.pftEvenOdd,
                              PolyFillType.pftEvenOdd);

                    var curveLoops = new List<(List<IntPoint> curveLoop, bool isInterior)>();
                    // Flattens the polytree into integer loops, each paired with the flag that
                    // later decides the offset sign.
                    CurveFunctions.CurveFunctions.GetAllContours(solution, ref curveLoops);
                    var stepContour = new List<(CurveLoop curveLoop, bool isInterior)>();
                    foreach(var loop in curveLoops)
                    {
                        var contour = new List<XYZ>();
                        for (var x = 0; x < loop.curveLoop.Count; x++)
                        {
                            // Divides by the same multiplier, so 1234570 returns to 12.3457; every
                            // point gets z = i, the band's bottom.
                            var newPointX = loop.curveLoop[x].X / (double)multiplierTolerance;
                            var newPointY = loop.curveLoop[x].Y / (double)multiplierTolerance;
                            contour.Add(new XYZ(newPointX, newPointY, i));
                        }
                        contour = contour.DistinctPoints();

                        // j only advances past an edge long enough to keep, so a new neighbour is
                        // rechecked after each removal. At the last point the neighbour is the
                        // first one, so the closing edge is checked too, and removing it ends the
                        // loop.
                        var j = 0;
                        while (j < contour.Count)
                        {
                            var jNext = j.Equals(contour.Count - 1)
                                ? 0
                                : j + 1;
                            var dist = contour[j].DistanceTo(contour[jNext]);
                            if (dist >= GlobalVars.ShortCurveTolerance) j++;
                            else contour.RemoveAt(jNext);
                        }


                        // Fewer than three points cannot enclose an area.
                        if (contour.Count < 3) continue;

                        var curveLoop = new CurveLoop();
                        for (var x = 0; x < contour.Count; x++)
                        {
                            var xNext = x.Equals(contour.Count - 1)
                                ? 0
                                : x + 1;
                            // The pruning above keeps every edge at least ShortCurveTolerance
                            // long, which Line.CreateBound needs.
                            var edge = Line.CreateBound(contour[x], contour[xNext]);
                            curveLoop.Append(edge);
                        }
                        if (!curveLoop.IsOpen())
                        {
                            stepContour.Add((curveLoop, loop.isInterior));
                        }
                    }
                    var stepContours = new List<(CurveLoop curveLoop, bool isInterior)>();
                    for (var j = 0; j < stepContour.Count; j++)
                    {
                        var simpleContour = stepContour[j].curveLoop;
                        // Three simplification passes run in sequence, and a null from the last
                        // one drops the loop.
                        simpleContour = CurveFunctions.CurveFunctions.SimplificationStraightLines(stepContour[j].curveLoop);
                        
                        simpleContour = CurveFunctions.CurveFunctions.SimplificationCurveLoopNew(simpleContour);
                        simpleContour = CurveFunctions.CurveFunctions.SimplifyPolygon(simpleContour);
                        if (simpleContour is null) continue;
                        stepContours.Add((simpleContour, stepContour[j].isInterior));
                    }
                    stepContour = stepContours.Where(x => !(x.curveLoop is null)).ToList();
                    // Keeps only closed loops with at least three curves after simplification.
                    stepContour = stepContour.Where(x => !x.curveLoop.IsOpen()).Where(x => x.curveLoop.Count() >= 3).ToList();
                    // Every loop's direction is reversed before building.
                    stepContour = stepContour.Select(x => (x.curveLoop.ReverseCurveLoop() as CurveLoop, x.isInterior)).ToList();
                    

                    var minArea = 0.01;

                    // Loops whose area, as GetArea measures it, is under 0.01 are discarded.
                    stepContour = stepContour.Where(x => CurveFunctions.CurveFunctions.GetArea(x.curveLoop) >= minArea).ToList();

                    // A band with nothing left still advances i; without this the loop would
                    // repeat the same height forever.
                    if (stepContour.Count.Equals(0))
                    {
                        i = i + TerracingSettings.Step;
                        continue;
                    }

                    var contourLevel = new ContourLevel(stepContour);

                    // Loops flagged interior are offset by -Overlapping and the others by
                    // +Overlapping, so the two kinds move in opposite senses.
                    if (TerracingSettings.Overlapping > 0)
                    {
                        var newContourLevel = new List<(CurveLoop curveLoop, bool isInterior)>();
                        foreach (var contLevelContour in contourLevel.Contours)
                        {
                            var newCurveLoop = new CurveLoop();
                            var isInterior = contLevelContour.isInterior;
                            if (contLevelContour.isInterior) newCurveLoop = global::Terracing.CurveFunctions.Clipper.ClipperCurveLoop.Offset(contLevelContour.curveLoop, -TerracingSettings.Overlapping);
                            else newCurveLoop = global::Terracing.CurveFunctions.Clipper.ClipperCurveLoop.Offset(contLevelContour.curveLoop, TerracingSettings.Overlapping);
                            newContourLevel.Add((newCurveLoop, isInterior));
                        }
                        contourLevel = new ContourLevel(newContourLevel);
                    }


                    var stepContourLevel = new List<ContourLevel>();
                    stepContourLevel.Add(contourLevel);

                    // The band's bottom height i is passed with its single contour level; if no
                    // category matches, nothing is created for this band.
                    if (TerracingSettings.ProductCategory.Equals(ProductCategory.Floor)) BuildDynamicMesh.CreateFloors(sourceElement, stepContourLevel, i);
                    else if (TerracingSettings.ProductCategory.Equals(ProductCategory.Roof)) BuildDynamicMesh.CreateRoofs(sourceElement, stepContourLevel, i);
                    else if (TerracingSettings.ProductCategory.Equals(ProductCategory.Ceiling)) BuildDynamicMesh.CreateCeilings(sourceElement, stepContourLevel, i);
                    i = i + TerracingSettings.Step;
                }

                tg.Assimilate();
            }
        }
    }
}
