/*
 * FailuresProcessing handler that deletes every warning and tries to resolve each failure message,
 * ignoring any call that throws.
 */
using System.Linq;

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace GetOverlappingTopographyTriangles
{
	internal static class FailureWarningDismisser
	{
		public static void ResolveFailures(object sender, FailuresProcessingEventArgs e)
		{
			FailuresAccessor failuresAccessor = e.GetFailuresAccessor();
			int num = 0;
			foreach (FailureMessageAccessor failureMessageAccessor in failuresAccessor.GetFailureMessages().ToList<FailureMessageAccessor>())
			{
				try
				{
					failuresAccessor.DeleteWarning(failureMessageAccessor);
					failuresAccessor.DeleteAllWarnings();
				}
				catch
				{
				}

				try
				{
					failuresAccessor.ResolveFailure(failureMessageAccessor);
					num++;
				}
				catch
				{
				}
			}
			// If anything was resolved and processing would otherwise continue, ProceedWithCommit
			// asks Revit to commit after the resolutions.
			if (num > 0 && e.GetProcessingResult() == FailureProcessingResult.Continue)
			{
				e.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
			}
		}
	}

}
