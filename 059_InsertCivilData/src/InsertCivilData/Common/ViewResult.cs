/*
 * Declares four view results: success, failure, and two named follow-up outcomes.
 */
namespace InsertCivilData.Common
{
    internal enum ViewResult
    {
        Succeed,
        NotSucceed,
        RestartToMaterialBrowser,
        CloseAndStartTopoSplitter,
    }
}
