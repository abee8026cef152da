using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace ConvertModelLinesToSurface
{
	/// <summary>
	/// Commits the topography edit scope without the host's dialogs: warnings are deleted, and a
	/// point that falls outside the surface is resolved so the rest of the points are kept.
	/// </summary>
	internal class TopographyFailuresPreprocessor : IFailuresPreprocessor
	{
		public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
		{
			failuresAccessor.DeleteAllWarnings();
			List<FailureMessageAccessor> pointNotInSurfaceMessages = failuresAccessor.GetFailureMessages()
				.Where(x => x.GetFailureDefinitionId().Equals(BuiltInFailures.SiteFailures.PointNotInSurface)).ToList();
			if (!pointNotInSurfaceMessages.Any())
			{
				return FailureProcessingResult.Continue;
			}
			failuresAccessor.ResolveFailures(pointNotInSurfaceMessages);
			return FailureProcessingResult.ProceedWithCommit;
		}
	}
}
