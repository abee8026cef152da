/*
 * Slices a floor or topography surface into horizontal bands of height TerracingSettings.Step and
 * creates one flat floor, roof or ceiling set per band from that band's cross-section, all inside
 * one transaction group. The source is triangulated into meshes and, where possible, rebuilt as
 * solids, and ElementStructure records which form the slicing will use. A box-shaped slice solid
 * then walks upward from just below the lowest mesh vertex to the highest. At each level the
 * intersection curves are chained into loops, open loops are closed, and loops are filtered by
 * area. Outer boundaries are then grouped with the loops they contain, optionally offset, and
 * handed to the builder for the chosen category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Terracing.Build;
using Terracing.Common;
using Terracing.CurveFunctions;
using Terracing.CurveFunctions.Clipper;
using Terracing.Entities;
using Terracing.Geometry;
using Terracing.Settings;
using Element = Autodesk.Revit.DB.Element;
using ProductCategory = Terracing.Entities.ProductCategory;

namespace Terracing.TerracingManager
{
    internal class TerracingSliced
    {
        public static void Terracing(Element sourceElement)
        {
            // Every pass of the slicing loop runs inside this group, and the Assimilate call at
            // the end merges the transactions committed within it into a single undoable entry.
            using (var tr = new TransactionGroup(GlobalVars.Doc))
            {
                tr.Start(MLService.Translate("titleTerracingSlope"));
                var elementStructure = new ElementStructure {SourceElement = sourceElement};
                var sourceMeshes = new List<Mesh>();
                var sourceTessellated = new List<TessellatedFace>();
                // Only the top faces of a floor are triangulated, so the slices follow its upper
                // surface. A topography surface is triangulated whole. Any other element type
                // leaves both lists empty.
                if (sourceElement is Floor)
                {
                    var floorFaces = GeometryFunctions.GetTopFaces(sourceElement as Floor);
                    sourceMeshes = GeometryFunctions.GetTriangulateMeshes(floorFaces, 0.65);
                    sourceTessellated = SolidFunctions.CreateTessellatedFaces(sourceMeshes);
                }
                else if (sourceElement is TopographySurface)
                {
                    sourceMeshes = GeometryFunctions.GetTriangulateMeshes(sourceElement as TopographySurface);
                    sourceTessellated = SolidFunctions.CreateTessellatedFaces(sourceMeshes);
                }
                // Solids are preferred for slicing. If the conversion yields nothing, or a mix of
                // solids and meshes, the raw triangulated meshes are used instead.
                var solids = SolidFunctions.CreateSolidByTessellatedFaces(sourceTessellated);
                if (solids.Count.Equals(0))
                {
                    elementStructure.Meshes = sourceMeshes;
                    elementStructure.StructureFilling = StructureFilling.MeshesByTopFaces;
                }
                else
                {
                    // When every result is a Solid, the original meshes are kept as well, so
                    // slicing can fall back to them for a level where the solid yields no curves.
                    if (solids.All(x => x is Solid))
                    {
                        elementStructure.Solids = solids.Select(x => x as Solid).ToList();
                        elementStructure.Meshes = sourceMeshes;
                        elementStructure.StructureFilling = StructureFilling.SolidByTessellatedFaces;
                    }
                    else if (solids.All(x => x is Mesh))
                    {
                        elementStructure.Meshes = solids.Select(x => x as Mesh).ToList();
                        elementStructure.StructureFilling = StructureFilling.MeshByTessellatedFaces;
                    }
                    else
                    {
                        elementStructure.Meshes = sourceMeshes;
                        elementStructure.StructureFilling = StructureFilling.MeshesByTopFaces;
                    }
                }

                //================== GetBottomZ and topZ
                var overflow = 0.015;
                var bottomZ = double.MaxValue;
                var topZ = double.MinValue;
                foreach (var sm in sourceMeshes)
                {
                    var currentMinZ = sm.Vertices.Min(x => x.Z);
                    if (currentMinZ < bottomZ) bottomZ = currentMinZ;
                    var currentMaxZ = sm.Vertices.Max(x => x.Z);
                    if (currentMaxZ > topZ) topZ = currentMaxZ;
                }

                bottomZ = bottomZ - overflow;
                bottomZ = Math.Round(bottomZ, 4);
                topZ = Math.Round(topZ, 4);

                // The element's bounding box is widened by 0.1 in X and Y so the slice box fully
                // covers the footprint in plan. Its Z limits are replaced by the computed range.
                var sourceBb = GeometryFunctions.SetBoundingBoxOffset(sourceElement.get_BoundingBox(null), 0.1, 0.1, 0);
                var newBoundingBox = new BoundingBoxXYZ
                {
                    Min = new XYZ(
                        sourceBb.Min.X,
                        sourceBb.Min.Y,
                        bottomZ),
                    Max = new XYZ(
                        sourceBb.Max.X,
                        sourceBb.Max.Y,
                        bottomZ + TerracingSettings.Step + overflow)
                };

                var transformZ = Transform.CreateTranslation(XYZ.BasisZ * TerracingSettings.Step);
                var z = bottomZ;
                double offset = 400;
                double stepValue = 0;
                // Each pass handles the band from z up to z plus Step, and z advances by Step on
                // every path, including the early continues. With a lowest vertex of 10.0 and a
                // Step of 1, the first slab is placed at 10.0, the next at 11.0, and so on while z
                // stays at or below topZ.
                while (z <= topZ)
                {
                    // On the first pass z is moved back up by overflow, so the first slab sits at
                    // the rounded lowest vertex. The box built before the loop still reaches
                    // overflow below that point, and its top is Step above it.
                    if (stepValue.Equals(0))
                    {
                        bottomZ = bottomZ + overflow;
                        z = z + overflow;
                    }
                    else
                    {
                        // Later passes rebuild the box at the current z with a height of exactly
                        // Step, keeping the widened plan extents.
                        newBoundingBox = new BoundingBoxXYZ
                        {
                            Min = new XYZ(
                                newBoundingBox.Min.X,
                                newBoundingBox.Min.Y,
                                z),
                            Max = new XYZ(
                                newBoundingBox.Max.X,
                                newBoundingBox.Max.Y,
                                z + TerracingSettings.Step)
                        };
                    }

                    var sliceSolid = GeometryFunctions.SolidByBoundingBox(newBoundingBox);
                    var intersectCurves = new List<Curve>();
                    // The first solid is sliced first. If that yields no curves at this level, the
                    // mesh-based slicing is tried with the same box.
                    if (elementStructure.StructureFilling.Equals(StructureFilling.SolidByTessellatedFaces))
                    {
                        intersectCurves = SliceFunctions.SliceSolid(elementStructure.Solids.FirstOrDefault(),
                            sliceSolid);
                        if (intersectCurves.Count.Equals(0))
                            intersectCurves = SliceFunctions.SliceMeshes(elementStructure.Meshes, newBoundingBox,
                                sliceSolid);
                    }
                    else if (elementStructure.StructureFilling.Equals(StructureFilling.MeshByTessellatedFaces) ||
                             elementStructure.StructureFilling.Equals(StructureFilling.MeshesByTopFaces))
                        intersectCurves = SliceFunctions.SliceMeshes(elementStructure.Meshes, newBoundingBox,
                            sliceSolid);

                    // The curves are ordered end to end so the loop factory can chain them. Loops
                    // with fewer than three curves cannot enclose an area and are discarded.
                    intersectCurves = CurveFunctions.CurveFunctions.SortCurvesContiguous(intersectCurves);
                    var processCurveLoops = new RevitCurveLoopsFactory().CreateLoops(intersectCurves).Where(x => x != null).Where(x => x.Count() >= 3).ToList();
                    // A level with no usable loops creates nothing, but z still advances to the
                    // next band.
                    if (processCurveLoops.Count.Equals(0))
                    {
                        z = z + TerracingSettings.Step;
                        offset += 400;
                        stepValue++;
                        continue;
                    }

                    //===================  Open CurveLoops
                    var curveLoopsLocal = new List<CurveLoop>();
                    foreach (var curveLoop in processCurveLoops)
                    {
                        // An open loop is rebuilt as a closed polygon of straight lines. The
                        // polygon joins the distinct endpoints of the loop's curves in list order
                        // and wraps from the last point back to the first.
                        if (curveLoop.IsOpen())
                        {
                            var joinToLoopPts = new List<XYZ>();
                            foreach (var cl in curveLoop)
                            {
                                joinToLoopPts.Add(cl.GetEndPoint(0));
                                joinToLoopPts.Add(cl.GetEndPoint(1));
                            }

                            joinToLoopPts = CurveFunctions.CurveFunctions.DistinctPoints(joinToLoopPts);
                            if (joinToLoopPts.Count < 3) continue;

                            var index = 0;
                            // Each point is compared with its successor, wrapping from the last to
                            // the first. A successor closer than ShortCurveTolerance is removed,
                            // because Line.CreateBound rejects lines that short. The index does
                            // not advance after a removal, so the new successor is checked too;
                            // for A, B, C with B nearly on A, B is dropped and A is then compared
                            // with C.
                            while (index < joinToLoopPts.Count)
                            {
                                var j = index.Equals(joinToLoopPts.Count - 1) ? 0 : index + 1;
                                var dist = joinToLoopPts[index].DistanceTo(joinToLoopPts[j]);
                                if (dist < GlobalVars.App.ShortCurveTolerance)
                                    joinToLoopPts.RemoveAt(j);
                                else
                                    index++;
                            }

                            // Removing near-duplicates can leave too few points for a polygon, and
                            // in that case the loop is skipped.
                            if (joinToLoopPts.Count < 3) continue;
                            var curveLoop2 = new CurveLoop();
                            for (int i = 0; i < joinToLoopPts.Count; i++)
                            {
                                var j = i.Equals(joinToLoopPts.Count - 1) ? 0 : i + 1;
                                var appendCurve = Line.CreateBound(joinToLoopPts[i], joinToLoopPts[j]);
                                curveLoop2.Append(appendCurve);
                            }

                            // The rebuilt loop is kept only if its lines actually close.
                            if (!curveLoop2.IsOpen())
                                curveLoopsLocal.Add(curveLoop2);
                        }
                        else
                            curveLoopsLocal.Add(curveLoop);
                    }

                    processCurveLoops = curveLoopsLocal.Where(x => x != null).Where(x => x.Count() >= 3).ToList();
                    // Each loop is passed to Flat with the current z. Results that are null, open
                    // or have fewer than three curves are dropped. Loops with an area under 0.1
                    // are then removed and the rest are ordered largest first.
                    var simplificationCurveLoopsGreater01 = processCurveLoops
                        .Select(x => CurveFunctions.CurveFunctions.Flat(x, z)).Where(x => x != null).Where(x => !x.IsOpen()).Where(x => x.Count() >= 3).ToList();
                    simplificationCurveLoopsGreater01 = simplificationCurveLoopsGreater01
                        .Where(x => x.GetArea() >= 0.1).OrderByDescending(x => x.GetArea()).ToList();
                    if (simplificationCurveLoopsGreater01.Count.Equals(0))
                    {
                        z = z + TerracingSettings.Step;
                        offset += 400;
                        stepValue++;
                        continue;
                    }
                    // Simplification can split one loop into several, so all pieces are collected
                    // into a single list.
                    var simplificationCurveLoop = new List<CurveLoop>();
                    foreach (var curveLoop in simplificationCurveLoopsGreater01)
                    {
                        var singlesCurveLoop =
                            curveLoop.SimplificationCurveLoop(); //Contains Inner && Holes
                        simplificationCurveLoop.AddRange(singlesCurveLoop);
                    }

                    var clearCurveLoops = simplificationCurveLoop.Where(x => x != null).Where(x => !x.IsOpen()).Where(x => x.Count() >= 3).ToList();
                    // A second, stricter area threshold is applied after simplification, again
                    // keeping the largest loops first.
                    var minArea = 0.165;
                    clearCurveLoops = clearCurveLoops.Where(x => x.GetArea() >= minArea).OrderByDescending(x => x.GetArea())
                        .ToList();
                    clearCurveLoops = clearCurveLoops.Select(x => x.ReverseCurveLoop()).ToList();
                    var slabOutlines = new List<(CurveLoop, List<CurveLoop>)>();
                    // A single loop becomes an outline with no holes. With several loops, each
                    // loop i takes as its holes every other loop whose distinct start points all
                    // lie inside it. Those loops are removed from the list so they never become
                    // outlines themselves, and j is stepped back to keep the scan aligned. Because
                    // the list is sorted by area, a large loop is examined before the smaller ones
                    // it contains. For the loops [A, B inside A, C apart], the result is A with
                    // hole B, then C with no holes.
                    if (clearCurveLoops.Count.Equals(1))
                        slabOutlines.Add((clearCurveLoops.First(), new List<CurveLoop>()));
                    else if (clearCurveLoops.Count >= 2)
                        for (var i = 0; i < clearCurveLoops.Count; i++)
                        {
                            var zaPointsContent = new List<CurveLoop>();

                            for (var j = 0; j < clearCurveLoops.Count; j++)
                                if (!i.Equals(j))
                                {
                                    var zaPoints = clearCurveLoops[j].Select(x => x.GetEndPoint(0)).ToList();
                                    zaPoints = zaPoints.DistinctPoints();
                                    var zaPointOut = new List<XYZ>();
                                    foreach (var zaPoint in zaPoints)
                                        if (zaPoint.PointInPolygon(clearCurveLoops[i]))
                                            zaPointOut.Add(zaPoint);

                                    if (zaPointOut.Count.Equals(zaPoints.Count))
                                    {
                                        zaPointsContent.Add(clearCurveLoops[j]);
                                        clearCurveLoops.RemoveAt(j);
                                        j--;
                                    }
                                }

                            slabOutlines.Add((clearCurveLoops[i], zaPointsContent));
                        }

                    // With a non-zero Overlapping value, the outer boundary is offset by that
                    // value and each hole by its negation, so the two move in opposite directions.
                    if (!TerracingSettings.Overlapping.Equals(0))
                    {
                        var slabOutlinesClipper = new List<(CurveLoop, List<CurveLoop>)>();
                        foreach (var so in slabOutlines)
                        {
                            var newSo = (null as CurveLoop, new List<CurveLoop>());
                            newSo.Item1 = ClipperCurveLoop.Offset(so.Item1, TerracingSettings.Overlapping);
                            if (so.Item2.Count > 0)
                                newSo.Item2 = so.Item2.Select(x => ClipperCurveLoop.Offset(x, -TerracingSettings.Overlapping)).ToList();
                            slabOutlinesClipper.Add((newSo));
                        }

                        slabOutlines = slabOutlinesClipper;
                    }

                    // The builder receives the source element, the outlines with their holes, and
                    // the current z as the elevation of the band.
                    if (TerracingSettings.ProductCategory.Equals(ProductCategory.Floor))
                    {
                        var elementS = BuildSimpleMesh.CreateFloors(sourceElement, slabOutlines, z).Select(x => x as Element)
                            .ToList();
                    }
                    else if (TerracingSettings.ProductCategory.Equals(ProductCategory.Roof))
                    {
                        var elementR = BuildSimpleMesh.CreateRoofs(sourceElement, slabOutlines, z).Select(x => x as Element)
                            .ToList();
                    }
                    else if (TerracingSettings.ProductCategory.Equals(ProductCategory.Ceiling))
                    {
                        // Ceilings are built only when the host application's version number is
                        // 2022 or higher. Otherwise this band produces no elements.
                        if (int.Parse(GlobalVars.App.VersionNumber) >= 2022)
                        {
                            var elementC = BuildSimpleMesh.CreateCeilings(sourceElement, slabOutlines, z)
                                .Select(x => x as Element).ToList();
                        }
                    }

                    // Advancing here, as in the early exits, guarantees that the loop moves up one
                    // Step per pass.
                    z = z + TerracingSettings.Step;
                    offset += 400;
                    stepValue++;
                }

                tr.Assimilate();
            }
        }
    }
}
