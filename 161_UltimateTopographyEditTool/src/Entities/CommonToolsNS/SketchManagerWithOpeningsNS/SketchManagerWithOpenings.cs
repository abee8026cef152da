/*
 * Computes the outline of an element's sketch with its openings cut out, using solid geometry. The
 * sketch curves and the openings' sketch profiles are ordered into loops, moved to Z = 0, and
 * extruded one unit upward. Each opening solid is subtracted from the sketch solid, and the edges
 * of the result's downward-facing planar face are returned as curves. The element's document is
 * cached first because opening sketches are fetched from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DataSubstitutorManagerNS.CutManagerNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DirectShapeCreatorNS;
using UltimateTopographyEditTool.Tools;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SketchManagerWithOpeningsNS
{
    internal class SketchManagerWithOpenings : ISketchManagerWithOpenings
    {
        private readonly ICutManager _cutManager;
        private readonly IDirectShapeCreator _directShapeCreator;
        private Document _doc;

        public SketchManagerWithOpenings(ICutManager cutManager, IDirectShapeCreator directShapeCreator)
        {
            _cutManager = cutManager;
            _directShapeCreator = directShapeCreator;
        }

        public IList<Curve> AddOpenings(Element element, IList<Curve> curves, bool includeShafts)
        {
            Init(element);

            // Requires Init to have run, since GetProfile reads the cached document.
            IList<CurveLoop> openingLoops = GetOpeningsLoops(element, includeShafts);

            IList<CurveLoop> sketchLoop = CollectLoops(curves);

            // An empty loop list gives an empty result.
            if (!sketchLoop.Any())
                return new List<Curve>();

            var flatSketchLoops = FlatLoops(sketchLoop);

            Solid sketchSolid = CreateSolid(flatSketchLoops);

            // Null when none of the loops has a plane.
            if(sketchSolid == null)
                return new List<Curve>();

            var flatOpeningLoops = FlatLoops(openingLoops);

            // Each opening loop becomes its own solid, so one failed extrusion or subtraction
            // affects only that opening.
            var subtractSolids = flatOpeningLoops.Select(s => CreateSolid(new List<CurveLoop> { s })).Where(x => x != null).ToList();

            var finSolid = SubtractSolids(sketchSolid, subtractSolids);

            return GetCurvesFromSolid(finSolid);
        }

        private IList<CurveLoop> CollectLoops(IList<Curve> curves)
        {
            var curvesLines = GeomUtils.OrderCurves2(curves);
            return curvesLines.Select(CurveLoop.Create).ToList();
        }

        private void CreateSolids(List<Solid> solids)
        {
            foreach (var solid in solids)
            {
                _directShapeCreator.Create(solid, false);
            }
        }

        private IList<Curve> GetCurvesFromSolid(Solid finSolid)
        {
            // Takes all edge loops of the bottom face, outer boundary and opening holes alike,
            // flattened into one list.
            return GetBottomFace(finSolid).EdgeLoops.Cast<EdgeArray>().SelectMany(s => s.Cast<Edge>()).Select(s => s.AsCurve()).ToList();
        }

        private Face GetBottomFace(Solid finSolid)
        {
            // The bottom face is the planar face whose normal points along negative Z; if none
            // matches, the result is null.
            return finSolid.Faces.Cast<Face>().OfType<PlanarFace>()
                .FirstOrDefault(x => x.FaceNormal.Normalize().IsAlmostEqualTo(XYZ.BasisZ.Negate()));
        }

        private Solid SubtractSolids(Solid currentSolid, IList<Solid> secondarySolids)
        {
            foreach (var solid in secondarySolids)
            {
                if (currentSolid == null)
                    return null;
                try
                {
                    // Modifies currentSolid in place; an opening whose difference throws is
                    // skipped, and the remaining openings are still subtracted.
                    BooleanOperationsUtils.ExecuteBooleanOperationModifyingOriginalSolid(currentSolid, solid,
                        BooleanOperationsType.Difference);
                }
                catch
                {
                    // ignored
                }
            }

            return currentSolid;
        }

        private Solid CreateSolid(IList<CurveLoop> currentLoops)
        {
            var closeLoops = FlatLoops(currentLoops);

            if(!closeLoops.Any())
                return null;

            // One-unit extrusion along Z; the height only matters for producing a solid whose
            // bottom face lies at Z = 0.
            return GeometryCreationUtilities.CreateExtrusionGeometry(closeLoops, XYZ.BasisZ, 1);
        }

        private void Init(Element elem)
        {
            _doc = elem.Document;
        }

        private IList<CurveLoop> GetOpeningsLoops(Element element, bool includeShafts)
        {
            return _cutManager.GetFlatOpenings(element, includeShafts).SelectMany(GetProfile).ToList();
        }

        private IList<CurveLoop> GetProfile(Opening opening)
        {
            // Openings whose sketch cannot be found as a Sketch contribute no loops.
            var sketch = _doc.GetElement(opening.SketchId) as Sketch;
            return sketch?.Profile.Cast<CurveArray>().SelectMany(GetCurveLoops).ToList() ??
                   new List<CurveLoop>();
        }

        private IEnumerable<CurveLoop> GetCurveLoops(CurveArray curveArray)
        {
            var curvesLines = GeomUtils.OrderCurves2(curveArray.Cast<Curve>().ToList());
            return curvesLines.Select(CurveLoop.Create).ToList();
        }

        private IList<CurveLoop> FlatLoops(IList<CurveLoop> currentLoops)
        {
            return currentLoops.Select(FlatLoop).Where(x => x != null).ToList();
        }

        /// <summary>
        /// Loops without a plane are dropped; others are shifted down by their plane origin's Z,
        /// e.g. a loop at Z = 12 moves by -12 to Z = 0.
        /// </summary>
        private CurveLoop FlatLoop(CurveLoop curveLoop)
        {
            if (!curveLoop.HasPlane())
                return null;

            var z = curveLoop.GetPlane().Origin.Z;
            
            var transform = Transform.CreateTranslation(-XYZ.BasisZ * z);
            return CurveLoop.CreateViaTransform(curveLoop, transform);
        }
    }
}
