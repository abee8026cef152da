/*
 * Turns a floor's sketch into flat outline loops with its openings cut out. The profile and
 * opening sketches are ordered into curve loops, moved down to elevation zero and extruded one
 * unit upward into solids. The opening solids are subtracted from the floor solid, and the edges
 * of its downward-facing planar face are ordered back into loops. The document field is set from
 * the floor at the start of GetCurveLoops and read by the sketch lookups that follow, so those
 * helpers depend on that call order.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FloorToToposolidConverter.Tools;

internal sealed class FloorSolidBuilder:ICurveLoopProvider {
    private readonly IDependencyResolver dependencyResolver;
    private readonly FloorSettings settings;
    private Document document;

    public FloorSolidBuilder(IDependencyResolver resolver,FloorSettings floorSettings) {
        dependencyResolver=resolver;
        settings=floorSettings;
    }


    public IList<CurveLoop> GetCurveLoops(Floor floor) {
        SetDocument(floor);
        IList<CurveLoop> openingLoops=GetOpeningLoops(floor);
        IList<CurveLoop> profileLoops=GetProfileLoops(floor);

        // A floor without a readable sketch or without profile curves yields an empty list instead
        // of an extrusion.
        if(!profileLoops.Any()) {
            return new List<CurveLoop>();
        }

        IList<CurveLoop> flatProfileLoops=FlattenLoops(profileLoops);
        IList<CurveLoop> flatOpeningLoops=FlattenLoops(openingLoops);
        Solid floorSolid=CreateExtrusion(flatProfileLoops);

        if(floorSolid==null) {
            return new List<CurveLoop>();
        }

        bool IsValidSolid(Solid solid) {
            return solid!=null;
        }

        // Opening loops that have no plane are dropped by FlattenLoops, and openings whose
        // extrusion is null are filtered out, so only actual solids reach Subtract.
        var openingSolids=flatOpeningLoops.Select(CreateLoopSolid).Where(IsValidSolid).ToList();
        Solid resultSolid=Subtract(floorSolid,openingSolids);
        return GetBottomLoops(resultSolid);
    }


    private void ReportSolids(List<Solid> solids) {
        foreach(Solid solid in solids) {
            settings.CreateShapeFromGeometry(solid);
        }
    }


    private IList<CurveLoop> GetBottomLoops(Solid solid) {
        // Edges from every loop of the bottom face are pooled into one list and passed to
        // GeomUtils.OrderCurves2; each group it returns becomes one CurveLoop.
        IList<IList<Curve>> orderedCurves=GeomUtils.OrderCurves2(GetBottomFace(solid).EdgeLoops.Cast<EdgeArray>().SelectMany(edges => edges.Cast<Edge>()).Select(edge => edge.AsCurve()).ToList());
        return orderedCurves.Select(CurveLoop.Create).ToList();
    }


    private Face GetBottomFace(Solid solid) {
        bool IsFacingDown(PlanarFace face) {
            // The solid is extruded along +Z from a flat profile, so its bottom face has the
            // normal -Z; the first such planar face is taken.
            return face.FaceNormal.IsAlmostEqualTo(-XYZ.BasisZ);
        }

        return solid.Faces.Cast<Face>().OfType<PlanarFace>().FirstOrDefault(IsFacingDown);
    }


    private Solid Subtract(Solid solid,IList<Solid> cutters) {
        foreach(Solid cutter in cutters) {
            // A null solid returns null at once; with no cutters, the input solid is returned
            // unchanged.
            if(solid==null) {
                return null;
            }

            // The difference modifies the solid in place. A cutter that makes the boolean
            // operation throw is skipped, and the loop moves on to the next one.
            try {
                BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(solid,cutter,BooleanOperationsType.Difference);
            } catch { // ignored
            }
        }

        return solid;
    }


    private Solid CreateExtrusion(IList<CurveLoop> loops) {
        // Loops are flattened again here, so callers may pass loops at any elevation.
        IList<CurveLoop> flatLoops=FlattenLoops(loops);

        if(!flatLoops.Any()) {
            return null;
        }

        // Extrudes one unit along +Z, so the solid's bottom face lies at Z 0 with the outline's
        // shape.
        return GeometryCreationUtilities.CreateExtrusionGeometry(flatLoops,XYZ.BasisZ,1);
    }



    private void SetDocument(Floor floor) {
        document=floor.Document;
    }


    private IList<CurveLoop> GetProfileLoops(Floor floor) {
        // A floor whose sketch id does not resolve to a Sketch gives no profile loops.
        Sketch sketch=document.GetElement(floor.SketchId) as Sketch;

        if(sketch==null) {
            return new List<CurveLoop>();
        }

        // Every CurveArray in the profile is ordered into one or more loops, and all loops are
        // joined into a single list.
        return sketch.Profile.Cast<CurveArray>().SelectMany(CreateLoops).ToList();
    }


    private IList<CurveLoop> CreateLoops(CurveArray curves) {
        return GeomUtils.OrderCurves2(curves.Cast<Curve>().ToList()).Select(CurveLoop.Create).ToList();
    }


    private IList<CurveLoop> GetOpeningLoops(Floor floor) {
        // Openings come from the resolver, and each opening's sketch profile is turned into loops
        // the same way as the floor profile.
        return dependencyResolver.GetFloorOpenings(floor).SelectMany(GetOpeningSketchLoops).ToList();
    }


    private IList<CurveLoop> GetOpeningSketchLoops(Opening opening) {
        var sketch=document.GetElement(opening.SketchId) as Sketch;
        return sketch.Profile.Cast<CurveArray>().SelectMany(CreateOpeningLoops).ToList();
    }


    private IEnumerable<CurveLoop> CreateOpeningLoops(CurveArray curves) {
        return GeomUtils.OrderCurves2(curves.Cast<Curve>().ToList()).Select(CurveLoop.Create).ToList();
    }


    private IList<CurveLoop> FlattenLoops(IList<CurveLoop> loops) {
        bool IsValidLoop(CurveLoop loop) {
            return loop!=null;
        }

        return loops.Select(MoveToZeroElevation).Where(IsValidLoop).ToList();
    }


    private CurveLoop MoveToZeroElevation(CurveLoop loop) {
        // Loops that do not lie in a plane return null, which FlattenLoops filters out.
        if(!loop.HasPlane()) {
            return null;
        }

        // Example: a loop whose plane origin is at Z 3.5 is translated by (0, 0, -3.5) and ends up
        // at Z 0.
        double elevation=loop.GetPlane().Origin.Z;
        var translation=Transform.CreateTranslation(-XYZ.BasisZ*elevation);
        return CurveLoop.CreateViaTransform(loop,translation);
    }


    private Solid CreateLoopSolid(CurveLoop loop) {
        return CreateExtrusion(new List<CurveLoop> {
                                                       loop
                                                   });
    }
}
