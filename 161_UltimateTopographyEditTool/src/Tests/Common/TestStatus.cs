/*
 * Three outcomes, Succeed, NotSucceed and SucceedWithClause, with the default values 0, 1 and 2.
 */
namespace UltimateTopographyEditTool.Tests.Common
{
    public enum TestStatus
    {
        Succeed,
        NotSucceed,
        SucceedWithClause
    }
}
