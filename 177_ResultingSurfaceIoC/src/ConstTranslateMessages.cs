namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The result texts of the test runs (their translations stand in no part: each gives its key as text).
/// </summary>
internal static class ConstTranslateMessages
{
    public static string Succeed => nameof(Succeed);

    public static string NotSucceed => nameof(NotSucceed);

    public static string SucceedWithClause => nameof(SucceedWithClause);
}
