/// <summary>
/// Succeed is 0, which makes it the default value.
/// </summary>
internal enum ClauseResult
{
    Succeed = 0,
    NotSucceed = 1,
    SucceedWithClause = 2,
}
