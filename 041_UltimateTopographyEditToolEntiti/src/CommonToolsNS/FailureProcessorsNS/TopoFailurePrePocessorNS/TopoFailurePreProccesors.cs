/*
 * Acts as the failures preprocessor of a Revit transaction and intercepts two built-in failures: a
 * point not in the surface, and a variable sketch in an element. When either occurs, it records
 * whether the point failure was among them, gathers the coordinates of Point geometry from the
 * failing elements, and resolves the matched failures so the transaction goes on. Set must run
 * before the transaction commits.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.TopoFailurePrePocessorNS
{
    public class TopoFailurePreProccesors : ITopoFailurePreProccesors
    {
        /// <summary>
        /// Only messages with these ids are handled; all others pass through untouched.
        /// </summary>
        private IList<FailureDefinitionId> _failureIds = new List<FailureDefinitionId>
        {
            BuiltInFailures.SiteFailures.PointNotInSurface,
            BuiltInFailures.SketchFailures.VarSketchInElementFailure
        };

        private Document _doc;
        private FailureDefinitionId _pointNotInSurfaceId = BuiltInFailures.SiteFailures.PointNotInSurface;

        public bool IsMessagePostingNeeded { get; private set; }
        public IList<XYZ> FailingPoints { get; private set; }

        /// <summary>
        /// Clearing the flag here keeps a true value from an earlier transaction from carrying
        /// over; the changed options take effect only once written back to the transaction.
        /// </summary>
        public void Set(Transaction trans)
        {
            var failHandlingOptions = trans.GetFailureHandlingOptions();
            this.IsMessagePostingNeeded = false;
            failHandlingOptions = failHandlingOptions.SetFailuresPreprocessor(this);
            trans.SetFailureHandlingOptions(failHandlingOptions);
        }

        public bool IsSlabShapeEditorFailed => false;

        public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
        {
            // Kept so GetFailingPoints can look up the failing elements.
            this._doc = failuresAccessor.GetDocument();
            var failList = failuresAccessor.GetFailureMessages()
                .Where(x => this._failureIds.Any(y => y.Equals(x.GetFailureDefinitionId()))).ToList();

            // With no match, FailingPoints keeps whatever the previous call stored.
            if (failList.Any() == false) return FailureProcessingResult.Continue;

            // A variable-sketch-only failure leaves this false, but it is still resolved below.
            this.IsMessagePostingNeeded =
                failList.Any(x => x.GetFailureDefinitionId().Equals(this._pointNotInSurfaceId));
            {
                this.FailingPoints = this.GetFailingPoints(failList);
                failuresAccessor.ResolveFailures(failList);
                return FailureProcessingResult.Continue;
            }
        }

        private IList<XYZ> GetFailingPoints(List<FailureMessageAccessor> pointNotInSurfaceMessage)
        {
            // Flattens the failing element ids of every matched message, loads each element and
            // its geometry with default options, skips null geometry, keeps only Point objects,
            // and returns their coordinates; for example, two messages each naming one element
            // with one Point give two XYZ values, and duplicates are not removed.
            return pointNotInSurfaceMessage.SelectMany(s => s.GetFailingElementIds()).Select(this._doc.GetElement)
                .Select(s => s.get_Geometry(new Options())).Where(s => s != null).SelectMany(s => s.ToList()).Where(x => x is Point)
                .Cast<Point>().Select(s => s.Coord).ToList();
        }
    }
}
