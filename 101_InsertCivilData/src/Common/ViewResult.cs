/*
 * Results a view returns, including restarts into the material browser or the topo splitter.
 */
namespace InsertCivilData.Common
{
    internal enum ViewResult
    {
        Succeed,
        NotSucceed,
        RestartToMaterialBrowser,
        CloseAndStartTopoSplitter
    }
}
