/// <summary>
/// Computes, once per process, the floating-point epsilon, a splitter for splitting a double into
/// two halves, and error bounds scaled from epsilon.
/// </summary>
internal sealed class RobustPredicateConstants
{
    private static readonly double epsilon;
    private static readonly double splitter;
    private static readonly double resultErrorBound;
    private static readonly double ccwErrorBoundA;
    private static readonly double ccwErrorBoundB;
    private static readonly double ccwErrorBoundC;
    private static readonly double inCircleErrorBoundA;
    private static readonly double inCircleErrorBoundB;
    private static readonly double inCircleErrorBoundC;

    static RobustPredicateConstants()
    {
        double half = 0.5;
        double eps = 1d;
        double split = 1d;
        bool everyOther = true;
        double check;
        double lastCheck;
        // Halves eps until adding it to 1 changes nothing, doubling split every second step. On
        // IEEE doubles this stops at eps = 2^-53 with split = 2^27, so splitter = 134217729.
        do
        {
            lastCheck = 1d + eps;
            eps *= half;
            if (everyOther)
            {
                split *= 2d;
            }

            everyOther = !everyOther;
            check = 1d + eps;
        } while (check != 1d && check != lastCheck);

        epsilon = eps;
        splitter = split + 1d;
        resultErrorBound = (3d + 8d * epsilon) * epsilon;
        // Each bound is a small multiple of epsilon, or of its square for the C bounds. For
        // example, ccwErrorBoundA is about 3 × 1.11e-16 ≈ 3.33e-16.
        ccwErrorBoundA = (3d + 16d * epsilon) * epsilon;
        ccwErrorBoundB = (2d + 12d * epsilon) * epsilon;
        ccwErrorBoundC = (9d + 64d * epsilon) * epsilon * epsilon;
        inCircleErrorBoundA = (10d + 96d * epsilon) * epsilon;
        inCircleErrorBoundB = (4d + 48d * epsilon) * epsilon;
        inCircleErrorBoundC = (44d + 576d * epsilon) * epsilon * epsilon;
    }
}
