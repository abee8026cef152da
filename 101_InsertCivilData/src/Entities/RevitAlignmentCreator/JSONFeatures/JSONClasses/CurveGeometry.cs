/*
 * Holds an alignment's plan curves and profile curves as two serializable AlignmentGeometry
 * groups, and keeps a derived AlignmentBaseLine for evaluating points by station. It can be built
 * from an existing baseline, which turns the path and the profile into JSON curves. It can also be
 * built from JSON curve lists, which rebuilds the baseline from them. The profile is stored turned
 * -90° about X and is turned back +90° when the baseline is rebuilt. Each method here that changes
 * a geometry ends with CalculateBaseLine, so Evaluate works on the current curves.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using InsertCivilData.Common;
using InsertCivilData.TransitionCreationFactoryNS;
using InsertCivilData.IoC;
using InsertCivilData.Entities.RTreeXYZComparerNS;
using System.Linq;
using Newtonsoft.Json;
using InsertCivilData.Entities.MultiCurveNS;
using InsertCivilData.Entities.CivilElements.RoadwayNS;
using Newtonsoft.Json.Serialization;
using InsertCivilData.Entities.SpiralManagerNS;

namespace InsertCivilData.Entities.RevitAlignmentCreator.JSONFeatures.JSONClasses
{
    [JsonConverter(typeof(GroupingConverter))]
    public class CurveGeometry
    {
        [JsonIgnore]
        private AlignmentBaseLine _alignmentBaseLine;

        public CurveGeometry()
        {
        }

        internal CurveGeometry(AlignmentBaseLine alignmentBaseLine)
        {
            horizontalGeometry = new AlignmentGeometry(alignmentBaseLine.GetPathMultiCurve(), false);
            // A -90° turn about X maps (x, y, z) to (x, z, -y), so a profile point (10, 0, 5) is
            // stored as (10, 5, 0); CalculateBaseLine applies the inverse +90° turn.
            var transform = Transform.CreateRotation(XYZ.BasisX, -Math.PI * 0.5);
            var profileMultiCurve = alignmentBaseLine.GetProfileMultiCurve() ?? CreateFlatMultiCurve(alignmentBaseLine.GetPathMultiCurve());
            profileGeometry = new AlignmentGeometry(profileMultiCurve.CreateTransformed(transform), true);
            _alignmentBaseLine = alignmentBaseLine;
        }

        private IMultiCurve CreateFlatMultiCurve(IMultiCurve pathMultiCurve)
        {
            var length = pathMultiCurve.GetCurves().Sum(s => s.Length);
            var line = Line.CreateBound(new XYZ(0, 0, 0), new XYZ(length, 0, 0));
            return new MultiCurve(new List<CivilCurve> { new CivilLine(line) }, MultiCurveType.Profile);
        }

        public CurveGeometry(IList<JSONCurve> horizontalCurves, IList<JSONCurve> profileCurves)
        {
            horizontalGeometry = new AlignmentGeometry(horizontalCurves);
            profileGeometry = new AlignmentGeometry(profileCurves);
            CalculateBaseLine();
        }

        /// <summary>
        /// Calculates the baseline
        /// </summary>
        public void CalculateBaseLine()
        {
            if (horizontalGeometry is null || profileGeometry is null)
            {
                return;
            }
            // Curves whose CreateCurve failed give null and are dropped, so the baseline is built
            // only from the curves that could be made.
            var horizontalMC = new MultiCurve(horizontalGeometry.curves.Select(s => s.GetCurve()).Where(x => x != null).ToList(), MultiCurveType.Alignment);
            var transform = Transform.CreateRotation(XYZ.BasisX, Math.PI * 0.5);
            var verticalMC = new MultiCurve(profileGeometry.curves.Select(s => s.GetCurve()).Where(x => x != null).Select(s => s.CreateTransformed(transform)).ToList(), MultiCurveType.Profile);
            _alignmentBaseLine = new AlignmentBaseLine(horizontalMC, verticalMC);
        }


        [Group(JsonGroupType.VerticalCurveGeometry)]
        public AlignmentGeometry profileGeometry { get; set; }


        [Group(JsonGroupType.HorizontalCurveGeometry)]
        public AlignmentGeometry horizontalGeometry { get; set; }

        public XYZ Evaluate(Double param)
        {
            // Requires a baseline, which the parameterless constructor leaves null until
            // CalculateBaseLine, Scale, TransformFromSharedToInternal or OrderCurves has run with
            // both geometries set.
            return _alignmentBaseLine.GetStaPoint(param);
        }

        public void Scale(Double scaleFactor)
        {
            horizontalGeometry.Scale(scaleFactor);
            profileGeometry.Scale(scaleFactor);
            CalculateBaseLine();
        }

        public void TransformFromSharedToInternal(Transform transform)
        {
            horizontalGeometry.SetTransform(transform);
            var profileTransform = GetTransformForProfileGeometry(transform);
            profileGeometry.SetTransform(profileTransform);
            CalculateBaseLine();
        }

        /// <summary>
        /// Only the Z of the shared origin is used, and it is applied along Y of the stored
        /// profile, where the -90° turn puts world Z. For example, an origin of (100, 200, 5) moves
        /// the profile curves by (0, 5, 0), and the rotation and plan offset are ignored.
        /// </summary>
        private Transform GetTransformForProfileGeometry(Transform transform)
        {
            var profileTransform = Transform.Identity;
            profileTransform.Origin = new XYZ(0, transform.Origin.Z, 0);
            return profileTransform;
        }

        public void OrderCurves()
        {
            horizontalGeometry.OrderCurves();
            profileGeometry.OrderCurves();
            CalculateBaseLine();
        }

        public Double GetProfileStart()
        {
            // Gives the X of the first tessellation point of the first profile curve, or 0 when
            // there is no curve or it cannot be built.
            return profileGeometry.curves.FirstOrDefault()?.GetCurve()?.Tessellate().FirstOrDefault()?.X ?? 0;
        }

        public Double GetPlanLength()
        {
            return horizontalGeometry.curves.Sum(s => s.GetCurve()?.Length ?? 0);
        }

        public Double GetProfileEnd()
        {
            // Gives the X of the last tessellation point of the last profile curve, or 0 when
            // there is none.
            return profileGeometry.curves.LastOrDefault()?.GetCurve()?.Tessellate().LastOrDefault()?.X ?? 0;
        }
    }
}
