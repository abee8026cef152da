/*
 * Holds a curve type, a transform, two optional parameters and up to three points as read-only
 * fields. The constructor keeps the first three entries of the point list and leaves a field null
 * when the list is too short for it.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CurveDrawerNS.Misc;

internal sealed class CurveDefinition
    {
        private readonly XYZ _firstPoint;
        private readonly XYZ _secondPoint;
        private readonly XYZ _thirdPoint;
        private readonly EnvCurveType _curveType;
        private readonly Transform _transform;
        private readonly double? _firstParameter;
        private readonly double? _secondParameter;

        public CurveDefinition(IList<XYZ> points, EnvCurveType curveType, Transform transform, double? firstParameter, double? secondParameter)
        {
            // Points past the third are dropped. With two points, _thirdPoint stays null; with an
            // empty list, all three do. A null list throws in Any().
            _firstPoint = points.Any() ? points[0] : null;
            _secondPoint = points.Count > 1 ? points[1] : null;
            _thirdPoint = points.Count > 2 ? points[2] : null;
            _curveType = curveType;
            _transform = transform;
            _firstParameter = firstParameter;
            _secondParameter = secondParameter;
        }
    }
