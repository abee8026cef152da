/*
 * Turns a floor's boundaries and sketch into hole profiles: each profile is an outer loop with its
 * one-level openings. FindHoleProfilesThrow lifts the boundaries to the sketch elevation and
 * builds a thin solid extruded one unit downward. It subtracts the sketch's outer loops from that
 * solid, and if this yields nothing it extrudes a filtered set of boundaries instead. The
 * upward-facing planar faces of the result give edge loops, which NestedProfile arranges into a
 * containment tree. Only loops at even depth become HoleProfile objects. Any exception is caught
 * at the public entry point, which shows a dialog and returns an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using RevitFloorHoleCaps.Entities.CurveLoopMatcherNS;
using RevitFloorHoleCaps.Entities.Geometry;
using RevitFloorHoleCaps.Entities.MultilangManagerNS;
using RevitFloorHoleCaps.Entities.Sketches;
using RevitFloorHoleCaps.Entities.TessellatorToLinesNS;
using RevitFloorHoleCaps.IoC;
using RevitFloorHoleCaps.Properties;
using RevitFloorHoleCaps.Utils.Extensions;

namespace RevitFloorHoleCaps.Entities.Holes.Profiles
{
    public class FloorHolesProfilesFactory : IFloorHolesProfilesFactory
    {
        private readonly IComparer<CurveLoop> _loopsComparer;
        private readonly IPointInPolygon _pointInPolygon;
        private readonly ICurveLoopMatcher _curveLoopMatcher;
        private readonly ITessellatorToLines _tessellatorToLines;

        public FloorHolesProfilesFactory(IComparer<CurveLoop> loopsComparer, IPointInPolygon pointInPolygon, ICurveLoopMatcher curveLoopMatcher, ITessellatorToLines tessellatorToLines)
        {
            _loopsComparer = loopsComparer;
            _pointInPolygon = pointInPolygon;
            _curveLoopMatcher = curveLoopMatcher;
            _tessellatorToLines = tessellatorToLines;
        }

        /// <summary>
        /// Never throws: on any failure the user sees the translated failing message and the caller
        /// gets an empty, read-only collection.
        /// </summary>
        public IReadOnlyCollection<IHoleProfile> FindHoleProfiles(IFloor floor)
        {
            try
            {
                return FindHoleProfilesThrow(floor);
            }
            catch (Exception)
            {
                ShowError();
                return new ReadOnlyCollection<IHoleProfile>(new List<IHoleProfile>());
            }
        }

        private void ShowError()
        {
            var localizationProvider = IoCContainer.ResolveMain<ITextTranslator>();
            var failingMessage = localizationProvider.Translate2(MultiLangKey.FailingMessage);

            new TaskDialog(Tag.Doing_a_little___)
            {
                MainInstruction = failingMessage
            }
            .Show();
        }

        private IReadOnlyCollection<IHoleProfile> FindHoleProfilesThrow(IFloor floor)
        {
            var floorSketch = floor.GetSketch();
            // Boundaries are moved up by the sketch elevation so they lie at the same height as
            // the sketch loops used in the Boolean difference.
            var translation = Transform.CreateTranslation(floorSketch.Elevation * XYZ.BasisZ);
            var boundaries = floor.FindBoundaries().Select(loop => CurveLoop.CreateViaTransform(loop, translation)).ToList();

            var boundaryPoints = getPointsFromLoop(boundaries);

            // A null from the clipping step, whether from a null input solid or a failed Boolean,
            // falls through to the simpler extrusion of the boundaries.
            var solidOpening = createClippedWithFloorSketchSolid(createSolidFromSketch(boundaries, floorSketch), floorSketch, boundaryPoints)
                ?? createSolid(boundaries);
            // A missing or zero-volume solid means there is nothing to cap, so no profiles are
            // returned.
            if (solidOpening == null || solidOpening.Volume.IsAlmostEqualToZero())
                return new HoleProfile[0];

            // Only faces whose normal equals +Z are used, so each loop is taken once, from the top
            // of the one-unit extrusion.
            var nestedProfiles = solidOpening.Faces
                .OfType<PlanarFace>()
                .Where(face => face.FaceNormal.IsAlmostEqualTo(XYZ.BasisZ))
                .SelectMany(face => face.GetEdgesAsCurveLoops())
                .OrderBy(loop => loop, _loopsComparer) //сортируем по площади (чтобы проверять вложенность перебирая профили с конца в начало и сразу выбрать первый попавшийся Parent)
                .Select(loop => new NestedProfile(loop))
                .ToList();

            // Index 0 is skipped because no earlier profile can contain it, so it stays at level
            // 0. For example, with outer A, hole B inside A and island C inside B, B becomes level
            // 1 under A and C becomes level 2 under B.
            for (var i = 1; i < nestedProfiles.Count; i++)
            {
                var parent = FindParentProfile(nestedProfiles, i);
                parent?.AddNested(nestedProfiles[i]);
            }

            return nestedProfiles
                .Where(loop => loop.IsSolid()) //отрезаем все дырки не верхнего уровня, т.к. в Revit не может быть отверствий внутри отверстий
                .Select(loop => loop.CreateHoleProfile()) //создаем отверстия с однуровневыми дырками, при этом мы защищены от дурака: модификация верхнего уровня никак не повлияет на уже созданные отверстия
                .ToList();
        }

        private Solid createSolid(List<CurveLoop> boundaries)
        {
            return GeometryCreationUtilities.CreateExtrusionGeometry(getCurveLoops(boundaries), -XYZ.BasisZ, 1);
        }

        /// <summary>
        /// Filters the boundaries through isNotDeepNestedLoop before they are extruded.
        /// </summary>
        private IList<CurveLoop> getCurveLoops(List<CurveLoop> boundaries)
        {
            return boundaries.Where(loop => isNotDeepNestedLoop(loop, boundaries)).ToList();
        }

        /// <summary>
        /// The test point is the first tessellated point of the loop's first curve. A loop with no
        /// curves is dropped. A loop is kept only when that point lies inside every other boundary,
        /// so a single boundary is always kept.
        /// </summary>
        private bool isNotDeepNestedLoop(CurveLoop loop, List<CurveLoop> boundaries)
        {
            if (!CollectionChecks.HasItems(boundaries))
                return true;

            var firstCurve = loop.FirstOrDefault();
            var bp = firstCurve?.Tessellate()[0];
            if (bp == null)
                return false;

            bool isDeeplyNested(CurveLoop loop2) => loop2 == loop || isPointInsideCurveLoop(loop2, bp);

            return boundaries.All(isDeeplyNested);
        }

        /// <summary>
        /// The polygon is the concatenation of every curve's tessellated points, in loop order.
        /// </summary>
        private bool isPointInsideCurveLoop(CurveLoop curveLoop, XYZ point)
        {
            var curvePoints = curveLoop
                .Select(curve => curve.Tessellate().ToList())
                .SelectMany(points => points)
                .ToList();

            return GeometryHelpers.IsPointInPolygon(curvePoints, point);
        }

        /// <summary>
        /// Takes one point per curve: the first point of its tessellation.
        /// </summary>
        private IList<XYZ> getPointsFromLoop(List<CurveLoop> loops)
        {
            return loops.SelectMany(curveLoop => curveLoop).Select(curve => curve.Tessellate()[0]).ToList();
        }

        /// <summary>
        /// Scans backward from the profile just before the current one and returns the first whose
        /// loop contains the current profile's start point. Returns null when none contains it,
        /// leaving that profile at level 0.
        /// </summary>
        private NestedProfile FindParentProfile(IReadOnlyList<NestedProfile> profiles, int current)
        {
            var point = profiles[current].GetPoint();
            for (var i = current - 1; i >= 0; i--)
            {
                var profile = profiles[i];
                if (_pointInPolygon.IsInside(point, profile.Profile))
                    return profile;
            }

            return null;
        }

        /// <summary>
        /// The outer-loop bounding boxes are reversed so they enter the extrusion with the opposite
        /// orientation to the boundaries.
        /// </summary>
        private Solid createSolidFromSketch(IEnumerable<CurveLoop> boundaries, IFloorSketch sketch)
        {
            var boundingBoxes = new List<CurveLoop>(boundaries);
            boundingBoxes.AddRange(sketch.OuterLoopBoundingBoxes.Select(loop => loop.CreateReversed()));

            var solid = GeometryCreationUtilities.CreateExtrusionGeometry(boundingBoxes, -XYZ.BasisZ, 1);
            return solid;
        }

        /// <summary>
        /// The sketch's outer loops are tessellated into lines and reversed, extruded one unit
        /// downward, then subtracted from the solid. Any exception from the Boolean step becomes
        /// null so the caller can fall back.
        /// </summary>
        private Solid createClippedWithFloorSketchSolid(Solid solid, IFloorSketch sketch, IList<XYZ> arrayBoundaryPoints)
        {
            if (solid == null)
                return null;

            var geometrySketch = GeometryCreationUtilities.CreateExtrusionGeometry(
                sketch.OuterLoops
                .Select(loop => loop.CreateTransformed(Transform.Identity.Inverse))
                .Select(loop => _tessellatorToLines.Tessellate(loop))
                .Select(loop => loop.CreateReversed()).ToList(),
                -XYZ.BasisZ, 1);

            try
            {
                return BooleanOperationsUtils.ExecuteBooleanOperation(solid, geometrySketch, BooleanOperationsType.Difference);
            }
            catch
            {
                return null;
            }
        }
    }
}
