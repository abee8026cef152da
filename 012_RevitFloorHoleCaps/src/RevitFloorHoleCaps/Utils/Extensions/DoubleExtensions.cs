/*
 * Double comparisons using an absolute tolerance; DebuggerStepThrough keeps the debugger from
 * stepping into them.
 */
using System;
using System.Diagnostics;

namespace RevitFloorHoleCaps.Utils.Extensions
{
    public static class DoubleExtensions
    {
        [DebuggerStepThrough]
        public static bool IsAlmostEqualTo(this double x, double value)
        {
            // The default tolerance is 1e-8 and the test is strict: 1.0 and 1.000000005 differ by
            // 5e-9 and match, while values 2e-8 apart do not.
            return x.IsAlmostEqualTo(value, 0.00000001);
        }

        [DebuggerStepThrough]
        public static bool IsAlmostEqualTo(this double x, double value, double tolerance)
        {
            return Math.Abs(x - value) < tolerance;
        }
        
        [DebuggerStepThrough]
        public static bool IsAlmostEqualToZero(this double x)
        {
            return x.IsAlmostEqualTo(0.0);
        }
    }
}
