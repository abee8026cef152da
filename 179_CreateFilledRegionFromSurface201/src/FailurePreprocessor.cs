/*
 * Answers every transaction failure pass with Continue, without deleting or resolving any failure
 * message.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;


internal sealed class FailurePreprocessor : IFailuresPreprocessor
{
	public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
	{
		return FailureProcessingResult.Continue;
	}
}
