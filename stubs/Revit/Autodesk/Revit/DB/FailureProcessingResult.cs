// Stand-in for the host (Revit API): what a failures preprocessor tells the host to do.
namespace Autodesk.Revit.DB
{
    public enum FailureProcessingResult
    {
        Continue = 0,
        ProceedWithCommit = 1,
        WaitForUserInput = 2,
        ProceedWithRollBack = 3,
    }
}
