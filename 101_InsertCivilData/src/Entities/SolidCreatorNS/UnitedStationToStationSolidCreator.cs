/*
 * Lofts consecutive curve loops of a roadway part and unites the lofts into as few solids as the
 * Boolean union allows. Loops made of exactly one curve are first split at their middle into two
 * curves before lofting. Lofts are united in order. When a union throws, the accumulated solid is
 * kept and a new run starts from the loft that failed. Each resulting solid is paired with the
 * part's cross-section element.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using InsertCivilData.Entities.MainViewItemNS;
using System;

namespace InsertCivilData.Entities.SolidCreatorNS
{
    internal class UnitedStationToStationSolidCreator : ISolidCreator
    {
        public IList<(GeometryObject, CrossSectionElement)> Create(RoadwayPart roadwayPart)
        {
            List<CurveLoop> curLoops =roadwayPart.CurveLoops.Select(SplitCurveLoopIfOneCurve).ToList();
            IList<Solid> iniSolids = CreateIniSolids(curLoops, roadwayPart.CrossSectionWithMaterial);
            return UniteSolids(iniSolids).Select(s => (s, roadwayPart.CrossSectionWithMaterial)).ToList();
        }

        private IList<Solid> CreateIniSolids(IList<CurveLoop> curveLoops,
            CrossSectionElement crossSectionElement)
        {
            List<Solid> solids = new List<Solid>();
            // For n loops at most n-1 lofts are made, and a failed loft is skipped.
            for (int i = 0; i < curveLoops.Count - 1; i++)
            {
                CurveLoop frontCurLoop = curveLoops[i];
                CurveLoop backCurLoop = curveLoops[i + 1];
                List<CurveLoop> curLoopList = new List<CurveLoop> { frontCurLoop, backCurLoop };
                try
                {
                    Solid solid = GeometryCreationUtilities.CreateLoftGeometry(curLoopList,
                        new SolidOptions(crossSectionElement.Material.Id, ElementId.InvalidElementId));
                    solids.Add(solid);
                }
                catch
                {
                    // ignored
                }
            }

            return solids;
        }

        /// <summary>
        /// Worked example with lofts A, B and C: A∪B succeeds and then (A∪B)∪C throws. A∪B is
        /// stored, C becomes the new run, and C is appended after the loop, giving two solids.
        /// Empty input gives an empty list.
        /// </summary>
        private IList<GeometryObject> UniteSolids(IList<Solid> solids)
        {
            List<GeometryObject> result = new List<GeometryObject>();
            if (solids.Any() == false)
                return result;
            Solid lastSolid = solids[0];
            for (int i = 1; i < solids.Count; i++)
            {
                Solid curSolid = solids[i];
                try
                {
                    lastSolid = BooleanOperationsUtils.ExecuteBooleanOperation(
                        lastSolid, curSolid, BooleanOperationsType.Union);
                    
                }
                catch
                {
                    result.Add(lastSolid);
                    lastSolid = curSolid;
                }
            }

            // The final run is never added inside the loop, so it is appended here. The reference
            // check keeps the same object from being added twice.
            if (result.Any() == false)
                result.Add(lastSolid);
            else if(result.Last()!=lastSolid)
                result.Add(lastSolid);

            return result;
        }

        /// <summary>
        /// Only loops with exactly one curve are split. All others are returned as they are.
        /// </summary>
        private CurveLoop SplitCurveLoopIfOneCurve(CurveLoop curLoop)
        {
            if (curLoop.Count() != 1)
                return curLoop;
            return SplitLoopByTwo(curLoop);
        }

        private CurveLoop SplitLoopByTwo(CurveLoop curveLoop)
        {
            Curve curve = curveLoop.First();
            return CurveLoop.Create(SplitCurveInMiddle(curve));
        }

        /// <summary>
        /// Evaluate with a normalized 0.5 gives the midpoint by parameter, and projecting it back
        /// gives the raw parameter. The curve itself is bounded in place to the first half and the
        /// clone to the second. A half whose MakeBound throws is left out, so the list can hold
        /// two, one or no curves.
        /// </summary>
        private IList<Curve> SplitCurveInMiddle(Curve curve)
        {
            Curve curve1 = curve.Clone();
            XYZ middlePoint = curve.Evaluate(0.5, true);
            double middleParameter = curve.Project(middlePoint).Parameter;
            var isFirstCorrect = false;
            var isSecondCorrect = false;
            try
            {
                curve.MakeBound(curve.GetEndParameter(0), middleParameter);
                isFirstCorrect = true;
            }
            catch
            {
                // ignored
            }

            try
            {
                curve1.MakeBound(middleParameter, curve1.GetEndParameter(1));
                isSecondCorrect = true;
            }
            catch
            {
                // ignored
            }

            List<Curve> curves = new List<Curve>();
            if(isFirstCorrect)
                curves.Add(curve);
            if(isSecondCorrect)
                curves.Add(curve1);
            return curves;
        }
    }
}
