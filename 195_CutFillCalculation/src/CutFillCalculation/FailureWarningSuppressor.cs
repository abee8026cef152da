/*
 * Handles Revit's failures-processing event by deleting every warning, then letting the
 * transaction commit if any remaining failure message matches the listed inaccurate-sketch-line
 * failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;

namespace CutFillCalculation
{
	internal static class FailureWarningSuppressor
	{
		private static List<FailureDefinitionId> _errorDefinitionIds = new List<FailureDefinitionId>
		{
		BuiltInFailures.InaccurateFailures.InaccurateSketchLine
		};

		public static void SuppressInaccurateWarnings(object sender, EventArgs e)
		{
			var arg = e as FailuresProcessingEventArgs;
			var fa = arg.GetFailuresAccessor();
			fa.DeleteAllWarnings();
			foreach (var item in fa.GetFailureMessages().ToList())
			{
				var guid = item.GetFailureDefinitionId().Guid;
				// Definitions are matched by their Guid, so adding another failure to the list
				// extends the match.
				if (_errorDefinitionIds.Exists(m => m.Guid == guid))
				{
					arg.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
				}
				else if (_errorDefinitionIds.Exists(m => m.Guid == guid))
				{
					fa.DeleteWarning(item); //2. Ignore
				}
			}
		}
	}
}
