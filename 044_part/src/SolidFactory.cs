/*
 * Builds Revit solids and single faces with BRepBuilder, turning surfaces and curve loops into
 * faces, loops, edges and coedges, then finishing the builder. Most builders retry over a list of
 * BRepType values with a fresh builder each time and stop at the first attempt that finishes with
 * Success and yields a non-null solid; exceptions are swallowed and give null. ExtrudeSolid and
 * ExtrudeSolidWithCaps take a solid's top face, move a copy of the solid along an offset to get
 * the bottom face, and build one four-sided side face per top edge before stitching all faces
 * through a CreateSolidFromFaces overload. CreateSolidFromFaceEdges and the tuple overload share
 * one builder edge between faces whose curves have the same midpoint, while the List<Face>
 * overload gives every face its own edges. The List<Solid> overload merges solids by dropping
 * coplanar faces whose loops match and re-stitching the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using HeightWallChanger.Geometry;

/// <summary>
/// Static so that RebuildFace can be an extension method on Face; it holds no state, and every
/// builder is local to one call.
/// </summary>
internal static class SolidFactory
{
    /// <summary>
    /// Passes true as the orientation flag, so the loop is not flipped and the face is added as not
    /// reversed.
    /// </summary>
    public static Solid? CreateSolidFromLoop(CurveLoop curveLoop, Surface newSurface)
    {
        return CreateSolidFromLoopOnSurface(curveLoop, newSurface, true);
    }

    /// <summary>
    /// 空間形状を作成する
    /// </summary>
    /// <param name="face">面</param>
    /// <returns>ソリッド</returns>
    public static Solid? CreateSolidFromFace(Face face)
    {
        // A null face gives null; otherwise only the first edge loop is used, so any inner loops
        // of the face are left out of the result.
        return face == null ? null : CreateSolidFromLoopOnSurface(face.GetEdgesAsCurveLoops().First(), face.GetSurface(), face.OrientationMatchesSurfaceOrientation);
    }

    public static Solid? CreateSolidFromLoopOnSurface(CurveLoop curveLoop, Surface newSurface, bool orientationMatchesSurfaceOrientation)
    {
        Solid? resultSolid = null;
        // Tried in order; the loop stops at the first type whose builder succeeds, and if all
        // three fail the method returns null.
        List<BRepType> brepTypeList = new List<BRepType>
        {
            BRepType.Solid,
            BRepType.OpenShell,
            BRepType.Void
        };
        foreach (BRepType brepType in brepTypeList)
        {
            BRepBuilderGeometryId geomId;
            CurveLoop loop;
            BRepBuilderSurfaceGeometry geometry;
            List<BRepBuilderEdgeGeometry> bbEdgeGeometries;
            loop = CurveLoop.CreateViaCopy(curveLoop);
            if (!orientationMatchesSurfaceOrientation)
            {
                loop.Flip();
            }
            // A new builder per attempt keeps nothing from a failed try in the next one.
            BRepBuilder brepBuilder = new BRepBuilder(brepType);
            brepBuilder.SetAllowShortEdges();
            geometry = ToSurfaceGeometry(newSurface);
            // The edges come from the curves of curveLoop in their stored order, one builder edge
            // per curve, so the curves must already run end to start around the loop.
            bbEdgeGeometries = (from c in new List<Curve>(curveLoop)
                                select BRepBuilderEdgeGeometry.Create(c)).ToList();
            // The second argument marks the face as reversed against its surface, which happens
            // when the flag says the orientations do not match.
            geomId = brepBuilder.AddFace(geometry, !orientationMatchesSurfaceOrientation);
            BRepBuilderGeometryId loopId = brepBuilder.AddLoop(geomId);
            // Every coedge is added with the reversed flag false, so each edge is walked in its
            // own curve direction and the loop closes only if the curves chain.
            bbEdgeGeometries.Select(edgeGeometry => brepBuilder.AddEdge(edgeGeometry)).ToList().ForEach(x => brepBuilder.AddCoEdge(loopId, x, false));
            brepBuilder.FinishLoop(loopId);
            brepBuilder.FinishFace(geomId);
            try
            {
                // If Finish throws, the catch below swallows it and the next BRepType is tried.
                BRepBuilderOutcome outcome = brepBuilder.Finish();
                if (brepBuilder.IsResultAvailable() && outcome.Equals(BRepBuilderOutcome.Success))
                {
                    resultSolid = SolidUtils.Clone(brepBuilder.GetResult());
                    if (resultSolid != null)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        return resultSolid;
    }

    /// <summary>
    /// Rebuilds one face as a one-face body and returns that body's first face, or null on any
    /// failure. The flag works the other way from CreateSolidFromLoopOnSurface: true flips the loop
    /// and also marks the face as reversed.
    /// </summary>
    public static Face? RebuildFace(this Face face, Transform transform, bool orientationMatchesSurfaceOrientation, BRepType brepType)
    {
        Face? faceFromSolid = null;
        try
        {
            Surface surface = face.GetSurface();
            CurveLoop loop = face.GetEdgesAsCurveLoops().First();
            if (orientationMatchesSurfaceOrientation)
            {
                loop.Flip();
            }
            BRepBuilder brepBuilder = new BRepBuilder(brepType);
            brepBuilder.SetAllowShortEdges();
            BRepBuilderSurfaceGeometry geometry = null;
            // Hermite and ruled surfaces are first exported as NURBS data; if that export throws,
            // the surface is passed straight to Create instead, unlike ToSurfaceGeometry, which
            // has no such fallback.
            if (surface is HermiteSurface || surface is RuledSurface)
            {
                try
                {
                    NurbsSurfaceData nurbsSurfaceDataForSurface = ExportUtils.GetNurbsSurfaceDataForSurface(surface);
                    geometry = BRepBuilderSurfaceGeometry.CreateNURBSSurface(nurbsSurfaceDataForSurface.DegreeU, nurbsSurfaceDataForSurface.DegreeV, nurbsSurfaceDataForSurface.GetKnotsU(), nurbsSurfaceDataForSurface.GetKnotsV(), nurbsSurfaceDataForSurface.GetControlPoints(), nurbsSurfaceDataForSurface.ReverseOrientation, null);
                }
                catch (Exception)
                {
                    geometry = BRepBuilderSurfaceGeometry.Create(surface, null);
                }
            }
            else
            {
                geometry = BRepBuilderSurfaceGeometry.Create(surface, null);
            }
            List<BRepBuilderEdgeGeometry> faceBoundaryAsBBEdges = (from c in new List<Curve>(loop)
                                                                   select BRepBuilderEdgeGeometry.Create(c)).ToList();
            BRepBuilderGeometryId brepBuilderGeometryId = brepBuilder.AddFace(geometry, orientationMatchesSurfaceOrientation);
            BRepBuilderGeometryId loopId = brepBuilder.AddLoop(brepBuilderGeometryId);
            faceBoundaryAsBBEdges.Select(edgeGeometry => brepBuilder.AddEdge(edgeGeometry)).ToList().ForEach(x => brepBuilder.AddCoEdge(loopId, x, false));
            brepBuilder.FinishLoop(loopId);
            brepBuilder.FinishFace(brepBuilderGeometryId);
            try
            {
                BRepBuilderOutcome outcome = brepBuilder.Finish();
                if (brepBuilder.IsResultAvailable() && outcome.Equals(BRepBuilderOutcome.Success))
                {
                    Solid? solidFromBRepBuilder = SolidUtils.Clone(brepBuilder.GetResult());
                    // The transform is applied to the finished body, so the returned face sits in
                    // transformed space; the identity skips the extra copy.
                    if (!transform.IsIdentity)
                    {
                        solidFromBRepBuilder = SolidUtils.CreateTransformed(solidFromBRepBuilder, transform);
                    }
                    faceFromSolid = solidFromBRepBuilder.Faces.Cast<Face>().FirstOrDefault();
                }
            }
            catch (Exception)
            {
            }
        }
        catch (Exception)
        {
        }
        return faceFromSolid;
    }

    /// <summary>
    /// Builds a closed body between the top face and the bottom face of a translated copy, adding
    /// one side face for each edge of the top face. Any exception, including a missing top face,
    /// ends in null.
    /// </summary>
    public static Solid? ExtrudeSolid(Solid boundingBoxSolid, XYZ directionOfOffset, double offsetDistanceInternal)
    {
        Solid? resultSolid = null;
        try
        {
            // The offset is direction times distance, for example (0,0,-1) * 3 = (0,0,-3), which
            // moves the copy three units down.
            Transform transformToDown = Transform.CreateTranslation(directionOfOffset * offsetDistanceInternal);
            List<Face> facesToJoin = new List<Face>();
            Face topFace = boundingBoxSolid.Faces.Cast<Face>().Where(x => x.GetSurface().IsTopFace()).FirstOrDefault();
            Solid? transformedSolidToDown = SolidUtils.CreateTransformed(boundingBoxSolid, transformToDown);
            // The bottom face is taken from the moved copy, so it already sits at the far end of
            // the offset.
            Face? downFace = transformedSolidToDown.Faces.Cast<Face>().Where(x => x.GetSurface().IsBottomFace()).FirstOrDefault();
            facesToJoin.Add(downFace);
            // The top face is rebuilt on its own as an open shell, and its edges drive the side
            // faces below; if this returns null, the next line throws and the method returns null.
            Face? translatedTopFace = topFace.RebuildFace(Transform.Identity, true, BRepType.OpenShell);
            facesToJoin.Add(translatedTopFace);
            // For a top edge A=(0,0,10)→B=(4,0,10) and offset (0,0,-3), the moved curve reversed
            // runs B'=(4,0,7)→A'=(0,0,7); link1 is B→B' and link2 is A'→A, so the loop A→B→B'→A'→A
            // closes.
            foreach (Curve curve in translatedTopFace.GetEdgesAsCurveLoops().First())
            {
                Curve translatedCurve = curve.CreateTransformed(transformToDown);
                // The ruled surface is made before the moved curve is reversed, so its rulings
                // join matching ends A–A' and B–B'.
                Surface ruledSurface2 = RuledSurface.Create(curve, translatedCurve);
                translatedCurve = translatedCurve.CreateReversed();
                Line link1 = Line.CreateBound(curve.GetEndPoint(1), translatedCurve.GetEndPoint(0));
                Line link2 = Line.CreateBound(translatedCurve.GetEndPoint(1), curve.GetEndPoint(0));
                var connectingCurveLoop = CurveLoop.Create(new List<Curve>
                {
                    curve,
                    link1,
                    translatedCurve,
                    link2
                });
                // Each side face is taken from a one-face body built on the ruled surface.
                Solid? solidFromCurveLoopAndSurface = SolidFactory.CreateSolidFromLoopOnSurface(connectingCurveLoop, ruledSurface2, true);
                Face? ruledFaceFromSolid = solidFromCurveLoopAndSurface.Faces.Cast<Face>().FirstOrDefault();
                facesToJoin.Add(ruledFaceFromSolid);
            }
            resultSolid = SolidFactory.CreateSolidFromFaces(facesToJoin);
        }
        catch (Exception)
        {
        }
        return resultSolid;
    }

    /// <summary>
    /// Each face is added with its own new edges from its first loop, so two faces touching along a
    /// curve get two separate builder edges rather than one shared edge.
    /// </summary>
    public static Solid? CreateSolidFromFaces(List<Face> facesToJoin)
    {
        Solid? solid = null;
        List<BRepType> brepTypeList = new List<BRepType>
        {
            BRepType.Solid,
            BRepType.OpenShell,
            BRepType.Void
        };
        foreach (BRepType brepType in brepTypeList)
        {
            try
            {
                BRepBuilder brepBuilder = new BRepBuilder(brepType);
                brepBuilder.SetAllowShortEdges();
                foreach (Face faceToJoin in facesToJoin)
                {
                    CurveLoop loop = faceToJoin.GetEdgesAsCurveLoops().First();
                    Surface surface = faceToJoin.GetSurface();
                    BRepBuilderSurfaceGeometry geometry = ToSurfaceGeometry(surface);
                    List<BRepBuilderEdgeGeometry> edgeGeometries = loop.ToList().Select(c => BRepBuilderEdgeGeometry.Create(c)).ToList();
                    // All faces are added with the reversed flag true.
                    BRepBuilderGeometryId geomId = brepBuilder.AddFace(geometry, true);
                    BRepBuilderGeometryId loopId = brepBuilder.AddLoop(geomId);
                    edgeGeometries.Select(edgeGeometry => brepBuilder.AddEdge(edgeGeometry)).ToList().ForEach(x => brepBuilder.AddCoEdge(loopId, x, false));
                    brepBuilder.FinishLoop(loopId);
                    brepBuilder.FinishFace(geomId);
                }
                try
                {
                    BRepBuilderOutcome outcome = brepBuilder.Finish();
                    if (brepBuilder.IsResultAvailable() && outcome.Equals(BRepBuilderOutcome.Success))
                    {
                        solid = SolidUtils.Clone(brepBuilder.GetResult());
                        if (solid != null)
                        {
                            break;
                        }
                    }
                }
                catch
                {
                }
            }
            catch (Exception)
            {
            }
        }
        return solid;
    }

    /// <summary>
    /// Hermite and ruled surfaces are converted to NURBS data through ExportUtils; any other
    /// surface is passed to Create as it is. An export failure throws to the caller.
    /// </summary>
    public static BRepBuilderSurfaceGeometry ToSurfaceGeometry(Surface surface)
    {
        BRepBuilderSurfaceGeometry geometry = null;
        if (surface is HermiteSurface || surface is RuledSurface)
        {
            NurbsSurfaceData nurbsSurfaceData = ExportUtils.GetNurbsSurfaceDataForSurface(surface);
            geometry = BRepBuilderSurfaceGeometry.CreateNURBSSurface(nurbsSurfaceData.DegreeU, nurbsSurfaceData.DegreeV, nurbsSurfaceData.GetKnotsU(), nurbsSurfaceData.GetKnotsV(), nurbsSurfaceData.GetControlPoints(), nurbsSurfaceData.ReverseOrientation, null);
        }
        else
        {
            geometry = BRepBuilderSurfaceGeometry.Create(surface, null);
        }
        return geometry;
    }

    /// <summary>
    /// Like ExtrudeSolid, but it collects surface, loop and a reversed flag for each face and lets
    /// the tuple overload share edges between faces. The side faces reuse the surfaces of the
    /// solid's existing side faces instead of new ruled surfaces.
    /// </summary>
    public static Solid? ExtrudeSolidWithCaps(Solid solid, XYZ directionOfOffset, double offsetDistanceInternal)
    {
        Solid? resultSolid = null;
        try
        {
            Transform transformToDown = Transform.CreateTranslation(directionOfOffset * offsetDistanceInternal);
            List<(Surface, CurveLoop, bool)> faceInfomations = new List<(Surface, CurveLoop, bool)>();
            Face topFace = solid.Faces.Cast<Face>().Where(x => x.GetSurface().IsTopFace()).FirstOrDefault();
            // Only the top cap gets true, which makes the tuple overload flip its loop and mark
            // the face as reversed.
            faceInfomations.Add((topFace.GetSurface(), topFace.GetEdgesAsCurveLoops().First(), true));
            Face downFace = SolidUtils.CreateTransformed(solid, transformToDown).Faces.Cast<Face>().Where(x => x.GetSurface().IsBottomFace()).FirstOrDefault();
            faceInfomations.Add((downFace.GetSurface(), downFace.GetEdgesAsCurveLoops().First(), false));
            // Uses the edges of the first edge loop of the top face, one side face per edge.
            List<Edge> topEdges = topFace.EdgeLoops.Cast<EdgeArray>().First().Cast<Edge>().ToList();
            foreach (Edge edge in topEdges)
            {
                // An edge has two adjacent faces, at indices 0 and 1; the one whose surface does
                // not count as a top face is taken as the side face for that edge.
                Face sideFace = Enumerable.Range(0, 2).Select(index => edge.GetFace(index)).FirstOrDefault(x => !x.GetSurface().IsTopFace());
                Curve curve = edge.AsCurve();
                // The moved curve is reversed straight away, so the loop curve, link1, moved
                // curve, link2 runs end to start, as traced in ExtrudeSolid.
                Curve translatedCurve = curve.CreateTransformed(transformToDown).CreateReversed();
                Curve link1 = Line.CreateBound(curve.GetEndPoint(1), translatedCurve.GetEndPoint(0));
                Curve link2 = Line.CreateBound(translatedCurve.GetEndPoint(1), curve.GetEndPoint(0));
                CurveLoop sideLoop = CurveLoop.Create(new List<Curve>
                {
                    curve,
                    link1,
                    translatedCurve,
                    link2
                });
                // The normal is taken at UV (0,0) of the side face, and the loop is flipped when
                // it does not run counterclockwise about that normal.
                if (!sideLoop.IsCounterclockwise(sideFace.ComputeNormal(new UV())))
                {
                    sideLoop.Flip();
                }
                faceInfomations.Add((sideFace.GetSurface(), sideLoop, false));
            }
            resultSolid = CreateSolidFromFaces(faceInfomations);
        }
        catch
        {
        }
        return resultSolid;
    }

    /// <summary>
    /// Merges the solids one at a time into a running union. A single solid comes back in the same
    /// list. If any merge step fails, the input solids are returned in a new list; otherwise the
    /// result holds only the union.
    /// </summary>
    public static List<Solid> CreateSolidFromFaces(List<Solid> solids)
    {
        if (solids.Count.Equals(1))
        {
            return solids;
        }

        Solid? unionSolid = solids.First();
        for (int i = 1; i < solids.Count; i++)
        {

            try
            {
                // Faces of the current union and of the next solid are pooled before coincident
                // faces are removed.
                var faces = new List<Solid>() { unionSolid, solids[i] }.SelectMany(x => x.Faces.Cast<Face>()).ToList();
                List<Face> facesOut = new List<Face>();
                // Valid planar faces are grouped by the distance from the origin to their plane,
                // and only groups with more than one face can hold coincident pairs; for example,
                // two boxes touching at x=5 both have a face with distance 5.
                foreach (var group in GeometryUtils.GetValidFaces(faces).Where(x => x.GetSurface().IsPlane()).GroupBy(x =>
                {
                    x.GetSurface().Project(XYZ.Zero, out UV uv, out double distance);
                    return distance;
                }).Where(x => x.Count() > 1).ToList())
                {
                    var tempGeoms = group.ToList();
                    for (int j = 0; j < tempGeoms.Count; j++)
                    {
                        // The start points of face j's loop are compared with the end points of
                        // face k's loop, because two coincident faces facing opposite ways run
                        // around the same corners in opposite directions.
                        var x1 = tempGeoms[j].GetEdgesAsCurveLoops().First().Select(x => x.GetEndPoint(0)).ToList();
                        for (int k = 0; k < tempGeoms.Count; k++)
                        {
                            if (j.Equals(k)) continue;
                            var x2 = tempGeoms[k].GetEdgesAsCurveLoops().First().Select(x => x.GetEndPoint(1)).ToList();
                            // The non-short-circuit | runs both comparers, and a match in either
                            // one counts.
                            var isCommon = GeometryUtils.IsSamePointList(x1, x2) | new XYZListComparer().Equals(x1, x2);
                            if (isCommon)
                            {
                                facesOut.Add(tempGeoms[j]);
                                facesOut.Add(tempGeoms[k]);
                            }
                        }
                    }
                }
                // Both faces of a matched pair are removed, which removes the shared wall; a pair
                // found twice as (j,k) and (k,j) is removed only once by Except.
                faces = faces.Except(facesOut).ToList();
                unionSolid = CreateSolidFromFaceEdges(faces);

                // A failed stitch leaves null and ends the loop, which leads to returning the
                // original solids.
                if (unionSolid == null)
                {
                    break;
                }
            }
            catch
            {
                // After an exception the union is null, so any later step also fails and the
                // original solids are returned.
                unionSolid = null;
            }
        }

        if (unionSolid == null)
        {
            return solids.Select(x =>x).ToList();
        }
        else
        {
            return  new List<Solid>() { unionSolid };
        }
    }

    /// <summary>
    /// Stitches faces into one body that shares edges. Curves from every face's first loop are made
    /// unique by a key of their midpoint, and each face loop then refers to those shared edges.
    /// </summary>
    public static Solid? CreateSolidFromFaceEdges(List<Face> facesToJoin)
    {
        // Evaluate at 0.5 with normalized parameters gives the midpoint; two faces holding the
        // same curve, in either direction, give the same midpoint, so only the first curve is
        // kept.
        System.Collections.Generic.List<Curve> path = facesToJoin
                .SelectMany(x => x.GetEdgesAsCurveLoops().First()).ToList().GroupBy(x => x.Evaluate(0.5, true).ToHashStringKey(), x => x)
                .Select(x => x.First()).ToList();
        Solid? solid = null;
        List<BRepType> brepTypeList = new List<BRepType>
        {
            BRepType.Void,
            BRepType.Solid,
            BRepType.OpenShell
        };
        foreach (BRepType brepType in brepTypeList)
        {
            try
            {
                BRepBuilder brepBuilder = new BRepBuilder(brepType);
                brepBuilder.SetAllowShortEdges();

                // Every unique curve becomes one builder edge before any face is added, so the
                // faces can refer to the same edge id.
                var pathAandBRepBuilder = path.Select(x => (x, brepBuilder.AddEdge(BRepBuilderEdgeGeometry.Create(x)))).ToList();

                foreach (Face faceToJoin in facesToJoin)
                {
                    var geometry = ToSurfaceGeometry(faceToJoin.GetSurface());
                    var geomId = brepBuilder.AddFace(geometry, true);
                    var loopId = brepBuilder.AddLoop(geomId);

                    foreach (Curve curveInLoop in faceToJoin.GetEdgesAsCurveLoops().First())
                    {
                        // The shared edge is found by midpoint within 0.001; if no edge matches,
                        // the default tuple has a null curve, the next line throws and the next
                        // BRepType is tried.
                        var tupel = pathAandBRepBuilder.FirstOrDefault(x => x.Item1.Evaluate(0.5, true).IsAlmostEqualTo(curveInLoop.Evaluate(0.5, true), 0.001));
                        // For example, a stored edge running A→B used by a face curve running B→A
                        // gives start points B and A, which differ, so the coedge is reversed.
                        bool isReverse = !tupel.Item1.GetEndPoint(0).IsAlmostEqualTo(curveInLoop.GetEndPoint(0));
                        brepBuilder.AddCoEdge(loopId, tupel.Item2, isReverse);
                    }

                    brepBuilder.FinishLoop(loopId);
                    brepBuilder.FinishFace(geomId);
                }

                BRepBuilderOutcome outcome = brepBuilder.Finish();
                if (brepBuilder.IsResultAvailable() && outcome.Equals(BRepBuilderOutcome.Success))
                {

                    solid = SolidUtils.Clone(brepBuilder.GetResult());

                    if (solid != null)
                    {
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        return solid;

    }

    /// <summary>
    /// Same edge-sharing stitch as CreateSolidFromFaceEdges, but the faces come as surface, loop
    /// and reversed-flag tuples, as built by ExtrudeSolidWithCaps.
    /// </summary>
    public static Solid? CreateSolidFromFaces(List<(Surface, CurveLoop, bool)> faceInfomations)
    {
        // Curves are made unique by their midpoint key before the flips below, and flipping a loop
        // does not move the midpoints of its curves, so every flipped curve still finds its edge.
        System.Collections.Generic.List<Curve> path2 = faceInfomations
        .SelectMany(x => x.Item2).ToList().GroupBy(x => x.Evaluate(0.5, true).ToHashStringKey(), x => x)
        .Select(x => x.First()).ToList();
        Solid? solid = null;
        // Only Solid and OpenShell are tried here; Void is not.
        System.Collections.Generic.List<BRepType> brepTypeList2 = new System.Collections.Generic.List<BRepType>
        {
            BRepType.Solid,
            BRepType.OpenShell
        };
        foreach (BRepType brepType in brepTypeList2)
        {
            BRepBuilder brepBuilder = new BRepBuilder(brepType);
            brepBuilder.SetAllowShortEdges();

            try
            {
                var pathAandBRepBuilder = path2.Select(x => (x, brepBuilder.AddEdge(BRepBuilderEdgeGeometry.Create(x)))).ToList();

                foreach ((Surface, CurveLoop, bool) faceInfomation in faceInfomations)
                {
                    var geometry = ToSurfaceGeometry(faceInfomation.Item1);
                    // Item3 is passed as the reversed flag, so the top cap is both reversed and
                    // flipped, while the bottom and side faces keep the direction of their loops.
                    var geomId = brepBuilder.AddFace(geometry, faceInfomation.Item3);
                    var loopId = brepBuilder.AddLoop(geomId);

                    // The loop is flipped only after the face is added, and Flip acts on a copy,
                    // so the caller's CurveLoop keeps its orientation. Only the top cap has Item3 = true in
                    // ExtrudeSolidWithCaps, so only its loop is turned.
                    CurveLoop loopToAdd = CurveLoop.CreateViaCopy(faceInfomation.Item2);
                    if (faceInfomation.Item3)
                    {
                        loopToAdd.Flip();
                    }
                    foreach (Curve curveInLoop in loopToAdd)
                    {
                        var tupel = pathAandBRepBuilder.FirstOrDefault(x => x.Item1.Evaluate(0.5, true).IsAlmostEqualTo(curveInLoop.Evaluate(0.5, true), 0.001));
                        bool isReverse = !tupel.Item1.GetEndPoint(0).IsAlmostEqualTo(curveInLoop.GetEndPoint(0));

                        brepBuilder.AddCoEdge(loopId, tupel.Item2, isReverse);
                    }

                    brepBuilder.FinishLoop(loopId);
                    brepBuilder.FinishFace(geomId);
                }

                BRepBuilderOutcome outcome = brepBuilder.Finish();
                if (brepBuilder.IsResultAvailable() && outcome.Equals(BRepBuilderOutcome.Success))
                {
                    solid = SolidUtils.Clone(brepBuilder.GetResult());
                    if (solid != null)
                    {
                        break;
                    }
                }

            }
            catch (Exception)
            {
            }
        }
        return solid;
    }

    /// <summary>
    /// Builds a fixed cube with edge length 5 from the origin to (5,5,5) as a closed solid, or
    /// returns null if Finish fails. The result is returned straight from the builder without
    /// Clone.
    /// </summary>
    public static Solid? CreateBoxSolid()
    {
        double boxSize = 5;
        var brepBuilder = new BRepBuilder(BRepType.Solid);
        brepBuilder.SetAllowShortEdges();

        // Each plane's normal points out of the cube, and every face is added as not reversed, so
        // each loop must run counterclockwise when seen from outside.
        var geomIdFace1 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ.Negate(), XYZ.Zero), null), false);
        var geomIdFace2 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, boxSize)), null), false);
        var geomIdFace3 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisX, new XYZ(boxSize, 0, 0)), null), false);
        var geomIdFace4 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisX.Negate(), XYZ.Zero), null), false);
        var geomIdFace5 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisY.Negate(), XYZ.Zero), null), false);
        var geomIdFace6 = brepBuilder.AddFace(BRepBuilderSurfaceGeometry.Create(Plane.CreateByNormalAndOrigin(XYZ.BasisY, new XYZ(0, boxSize, 0)), null), false);

        var line1 = Line.CreateBound(XYZ.Zero, new XYZ(boxSize, 0.0, 0.0));
        var line2 = Line.CreateBound(new XYZ(boxSize, 0.0, 0.0), new XYZ(boxSize, boxSize   ,0.0));
        var line3 = Line.CreateBound(new XYZ(boxSize, boxSize, 0.0), new XYZ(0.0, boxSize   ,0.0));
        var line4 = Line.CreateBound(new XYZ(0.0, boxSize   ,0.0), XYZ.Zero);
        Line? line5 = Line.CreateBound(new XYZ(0.0, 0.0, boxSize), new XYZ(boxSize, 0.0, boxSize));
        Line? line6 = Line.CreateBound(new XYZ(boxSize, 0.0, boxSize), new XYZ(boxSize, boxSize   ,boxSize));
        Line? line7 = Line.CreateBound(new XYZ(boxSize, boxSize   ,boxSize), new XYZ(0.0, boxSize   ,boxSize));
        Line? line8 = Line.CreateBound(new XYZ(0.0, boxSize   ,boxSize), new XYZ(0.0, 0.0, boxSize) );
        Line? line9 = Line.CreateBound(XYZ.Zero, new XYZ(0.0, 0.0, boxSize));
        Line? line10 = Line.CreateBound(new XYZ(boxSize, 0.0, 0.0), new XYZ(boxSize, 0.0, boxSize));
        Line? line11 = Line.CreateBound(new XYZ(boxSize, boxSize   ,0.0), new XYZ(boxSize, boxSize   ,boxSize));
        Line? line12 = Line.CreateBound(new XYZ(0.0, boxSize   ,0.0), new XYZ(0.0, boxSize   ,boxSize));
        var edgeGeometryLine1 = BRepBuilderEdgeGeometry.Create(line1);
        var edgeGeometryLine2 = BRepBuilderEdgeGeometry.Create(line2);
        var edgeGeometryLine3 = BRepBuilderEdgeGeometry.Create(line3);
        var edgeGeometryLine4 = BRepBuilderEdgeGeometry.Create(line4);
        var edgeGeometryLine5 = BRepBuilderEdgeGeometry.Create(line5);
        var edgeGeometryLine6 = BRepBuilderEdgeGeometry.Create(line6);
        var edgeGeometryLine7 = BRepBuilderEdgeGeometry.Create(line7);
        var edgeGeometryLine8 = BRepBuilderEdgeGeometry.Create(line8);
        var edgeGeometryLine9 = BRepBuilderEdgeGeometry.Create(line9);
        var edgeGeometryLine10 = BRepBuilderEdgeGeometry.Create(line10);
        var edgeGeometryLine11 = BRepBuilderEdgeGeometry.Create(line11);
        var edgeGeometryLine12 = BRepBuilderEdgeGeometry.Create(line12);
        var geomIdLine1 = brepBuilder.AddEdge(edgeGeometryLine1);
        var geomIdLine2 = brepBuilder.AddEdge(edgeGeometryLine2);
        var geomIdLine3 = brepBuilder.AddEdge(edgeGeometryLine3);
        var geomIdLine4 = brepBuilder.AddEdge(edgeGeometryLine4);
        var geomIdLine5 = brepBuilder.AddEdge(edgeGeometryLine5);
        var geomIdLine6 = brepBuilder.AddEdge(edgeGeometryLine6);
        var geomIdLine7 = brepBuilder.AddEdge(edgeGeometryLine7);
        var geomIdLine8 = brepBuilder.AddEdge(edgeGeometryLine8);
        var geomIdLine9 = brepBuilder.AddEdge(edgeGeometryLine9);
        var geomIdLine10 = brepBuilder.AddEdge(edgeGeometryLine10);
        var geomIdLine11 = brepBuilder.AddEdge(edgeGeometryLine11);
        var geomIdLine12 = brepBuilder.AddEdge(edgeGeometryLine12);

        // Loop ids are tied to faces here, and each loop is filled and finished with its face
        // below; every edge appears in exactly two loops, once with reversed false and once with
        // true.
        var loop1 = brepBuilder.AddLoop(geomIdFace1);
        var loop2 = brepBuilder.AddLoop(geomIdFace2);
        var loop3 = brepBuilder.AddLoop(geomIdFace3);
        var loop4 = brepBuilder.AddLoop(geomIdFace4);
        var loop6 = brepBuilder.AddLoop(geomIdFace6);
        var loop5 = brepBuilder.AddLoop(geomIdFace5);
        // All four bottom edges are reversed, so the loop (5,5,0)→(5,0,0)→(0,0,0)→(0,5,0) runs
        // counterclockwise seen from below, around the -Z normal.
        brepBuilder.AddCoEdge(loop1, geomIdLine2, true);
        brepBuilder.AddCoEdge(loop1, geomIdLine1, true);
        brepBuilder.AddCoEdge(loop1, geomIdLine4, true);
        brepBuilder.AddCoEdge(loop1, geomIdLine3, true);
        brepBuilder.FinishLoop(loop1);
        brepBuilder.FinishFace(geomIdFace1);

        brepBuilder.AddCoEdge(loop2, geomIdLine6, false);
        brepBuilder.AddCoEdge(loop2, geomIdLine7, false);
        brepBuilder.AddCoEdge(loop2, geomIdLine8, false);
        brepBuilder.AddCoEdge(loop2, geomIdLine5, false);
        brepBuilder.FinishLoop(loop2);
        brepBuilder.FinishFace(geomIdFace2);

        // For the y=0 face the loop runs (0,0,0)→(5,0,0)→(5,0,5)→(0,0,5), using the two top and
        // left edges reversed so that each coedge starts where the last one ended.
        brepBuilder.AddCoEdge(loop5, geomIdLine1, false);
        brepBuilder.AddCoEdge(loop5, geomIdLine10, false);
        brepBuilder.AddCoEdge(loop5, geomIdLine5, true);
        brepBuilder.AddCoEdge(loop5, geomIdLine9, true);
        brepBuilder.FinishLoop(loop5);
        brepBuilder.FinishFace(geomIdFace5);

        brepBuilder.AddCoEdge(loop3, geomIdLine2, false);
        brepBuilder.AddCoEdge(loop3, geomIdLine11, false);
        brepBuilder.AddCoEdge(loop3, geomIdLine6, true);
        brepBuilder.AddCoEdge(loop3, geomIdLine10, true);
        brepBuilder.FinishLoop(loop3);
        brepBuilder.FinishFace(geomIdFace3);

        brepBuilder.AddCoEdge(loop6, geomIdLine3, false);
        brepBuilder.AddCoEdge(loop6, geomIdLine12, false);
        brepBuilder.AddCoEdge(loop6, geomIdLine7, true);
        brepBuilder.AddCoEdge(loop6, geomIdLine11, true);
        brepBuilder.FinishLoop(loop6);
        brepBuilder.FinishFace(geomIdFace6);

        brepBuilder.AddCoEdge(loop4, geomIdLine4, false);
        brepBuilder.AddCoEdge(loop4, geomIdLine9, false);
        brepBuilder.AddCoEdge(loop4, geomIdLine8, true);
        brepBuilder.AddCoEdge(loop4, geomIdLine12, true);
        brepBuilder.FinishLoop(loop4);
        brepBuilder.FinishFace(geomIdFace4);

        Solid? boundSolid = null;
        try
        {
            BRepBuilderOutcome outcome = brepBuilder.Finish();
            if (brepBuilder.IsResultAvailable() && outcome.Equals(BRepBuilderOutcome.Success))
            {
                // Only a Success outcome with an available result is returned; any other outcome,
                // or an exception from Finish, leaves null.
                boundSolid = brepBuilder.GetResult();
            }
        }
        catch
        {
        }
        return boundSolid;
    }
}
