namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
/// <summary>
/// Succeed is 0, which makes it the default value.
/// </summary>
internal enum ClauseResult
{
    Succeed = 0,
    NotSucceed = 1,
    SucceedWithClause = 2,
}
