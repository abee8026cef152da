using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// The failures preprocessor that the toposolid edits hand their transactions to (Set) and ask
/// afterwards whether the slab shape edit failed.
/// </summary>
internal interface FailureContext : TransactionSetter, IFailuresPreprocessor
{
}
