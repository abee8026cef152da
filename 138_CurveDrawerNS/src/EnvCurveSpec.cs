/*
 * Pairs a point list with a curve type. The list reference is stored as given, so later changes
 * the caller makes to that list show through here.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;

internal sealed class EnvCurveSpec
    {
        private readonly IList<XYZ> _points;
        private readonly EnvCurveType _curveType;

        public EnvCurveSpec(IList<XYZ> points, EnvCurveType curveType)
        {
            _points = points;
            _curveType = curveType;
        }
    }
