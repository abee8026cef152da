/*
 * Failures preprocessor for topography edits that records why a transaction failed instead of
 * letting it commit. Set attaches it to a transaction and clears IsMessagePostingNeeded. When
 * Revit posts a PointNotInSurface or VarSketchInElementFailure message, PreprocessFailures
 * resolves those messages. It sets the posting flag only for the point case, gathers point
 * coordinates from the failing elements' geometry and rolls the transaction back. Callers read
 * IsMessagePostingNeeded and FailingPoints after the transaction ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS
{
    public class TopoFailurePreProccesors : ITopoFailurePreProccesors
    {
        private IList<FailureDefinitionId> _failureIds = new List<FailureDefinitionId>
        {
            BuiltInFailures.SiteFailures.PointNotInSurface,
            BuiltInFailures.SketchFailures.VarSketchInElementFailure
        };
        private FailureDefinitionId _pointNotInSurfaceId = BuiltInFailures.SiteFailures.PointNotInSurface;

        private Autodesk.Revit.DB.Document _doc;

        public bool IsMessagePostingNeeded { get; private set; }
        /// <summary>
        /// Stays unchanged when no listed failure occurs, so it can still hold points from an
        /// earlier transaction, or be null if none has run yet.
        /// </summary>
        public IList<XYZ> FailingPoints { get; private set; }

        public void Set(Transaction trans)
        {
            IsMessagePostingNeeded = false;

            var fho = trans.GetFailureHandlingOptions();
            fho.SetFailuresPreprocessor(this);
            trans.SetFailureHandlingOptions(fho);
        }

        public bool IsSlabShapeEditorFailed => false;

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // Cached because GetFailingPoints resolves failing element ids through this document.
            _doc = failuresAccessor.GetDocument();

            var failureMessages = failuresAccessor.GetFailureMessages();

            var targetFailures = failureMessages
                .Where(x => _failureIds.Any(y => y.Equals(x.GetFailureDefinitionId()))).ToList();

            if (!targetFailures.Any())
                return FailureProcessingResult.Continue;

            IsMessagePostingNeeded = targetFailures.Any(x => x.GetFailureDefinitionId().Equals(_pointNotInSurfaceId));

            failuresAccessor.ResolveFailures(targetFailures);
            FailingPoints = GetFailingPoints(targetFailures);

            return FailureProcessingResult.ProceedWithRollBack;
        }

        /// <summary>
        /// Draws from every matched message, not only PointNotInSurface ones. Elements whose
        /// geometry is null are skipped, and only top-level Point objects in the geometry are kept,
        /// so a message whose elements hold no points adds nothing.
        /// </summary>
        private IList<XYZ> GetFailingPoints(List<FailureMessageAccessor> pointNotInSurfaceMessage)
        {
            return pointNotInSurfaceMessage
                .SelectMany(s => s.GetFailingElementIds())
                .Select(_doc.GetElement)
                .Select(s => s.get_Geometry(new Options()))
                .Where(s => s != null)
                .SelectMany(s => s.ToList())
                .Where(x => x is Point)
                .Cast<Point>()
                .Select(s => s.Coord)
                .ToList();
        }
	}
}
