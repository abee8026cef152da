/*
 * Derives three read-only flags (closed, spline and linear) from a curve type once, in the
 * constructor. They cannot change after that.
 */
using CurveDrawerNS.Misc;

internal sealed partial class EnvCurveFlags
    {
        public bool IsClosed { get; }

        public bool IsSpline { get; }

        public bool IsLinear { get; }

        public EnvCurveFlags(EnvCurveType curveType)
        {
            IsClosed = CheckClosed(curveType);
            IsSpline = CheckSpline(curveType);
            IsLinear = CheckLinear(curveType);
        }
    }
