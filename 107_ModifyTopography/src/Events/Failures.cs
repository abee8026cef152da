/*
 * Handles Revit failure messages raised while a transaction commits, either through a
 * failures-processing event handler or through preprocessors attached to a transaction. Shared
 * static lists sort failure definition ids into sketch failures to resolve, errors that still let
 * the commit go ahead, and warnings to delete. Every path deletes all warnings first. The
 * topography preprocessor also records the coordinates of the points that failed, for its caller
 * to read after the commit.
 */
using Autodesk.Revit.DB.Events;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using System;

namespace ModifyTopography.Events
{
    /// <summary>
    /// Static helper class to process custom failures
    /// </summary>
    internal static class Failures
    {
        // Following failures can be resolved

        // SiteFailures.PointNotInSurface - when you try to push a point outside the surface
        // InaccurateFailures.InaccurateSketchLine - when sketch in not accurate but within tolerance

        private static List<FailureDefinitionId> _failureErrors = new List<FailureDefinitionId>()
        {
            BuiltInFailures.SiteFailures.PointNotInSurface,
            BuiltInFailures.InaccurateFailures.InaccurateSketchLine
        };

        /// <summary>
        /// Sketch failures that the event handler resolves with Revit's default resolution.
        /// </summary>
        private static List<FailureDefinitionId> _sketchFailures = new List<FailureDefinitionId>()
        {
            BuiltInFailures.SketchFailures.NoLoops,
            BuiltInFailures.SketchFailures.NoLoopsError,
            BuiltInFailures.SketchFailures.NoLoopsPath3d
        };

        /// <summary>
        /// Warnings that the event handler deletes one by one; the list is declared empty here.
        /// </summary>
        private static List<FailureDefinitionId> _failureWarnings = new List<FailureDefinitionId>();

        /// <summary>
        /// Custom failue and warning processor
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="args">Arguments</param>
        public static void FailuresProcessingHandler(object sender, EventArgs args)
        {
            // The handler expects the FailuresProcessing event's arguments, which give access to
            // the failure accessor and the processing result.
            var failuresArgs = args as FailuresProcessingEventArgs;

            FailuresAccessor fac = failuresArgs.GetFailuresAccessor();
            // Warnings are cleared before the message list is read.
            fac.DeleteAllWarnings();

            var failureMessages = fac.GetFailureMessages().ToList();

            // Lets scan through all warning an error messages
            foreach (var failureMessage in failureMessages)
            {
                var guidFailure = failureMessage.GetFailureDefinitionId().Guid;

                // The checks run in order and a message takes at most one branch: sketch failures
                // are resolved, listed errors set ProceedWithCommit, and listed warnings are
                // deleted.
                if (_sketchFailures.Exists(x => x.Guid.Equals(guidFailure)))
                    fac.ResolveFailure(failureMessage);
                else if (_failureErrors.Exists(x => x.Guid.Equals(guidFailure)))
                    failuresArgs.SetProcessingResult(FailureProcessingResult.ProceedWithCommit);
                else if (_failureWarnings.Exists(x => x.Guid.Equals(guidFailure)))
                    fac.DeleteWarning(failureMessage);
            }
        }

        /// <summary>
        /// Provides Empty IfailurePreprocessor interface implementation
        /// </summary>
        internal class EmptyFailuresPreprocessor : IFailuresPreprocessor
        {
            /// <summary>
            /// Returning Continue leaves every failure to Revit's normal handling.
            /// </summary>
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                return FailureProcessingResult.Continue;
            }
        }

        // ---------------------------------------------------------------------
        //  Common Failure Handling for Topography and Toposolid
        // ---------------------------------------------------------------------

        /// <summary>
        /// Provides Topography IfailurePreprocessor interface implementation
        /// </summary>
        internal class TopographyFailuresPreprocessor : IFailuresPreprocessor
        {
            /// <summary>
            /// Stores XYZ that causes failure
            /// </summary>
            public List<XYZ> FailingPoints { get; private set; } = null;

            /// <summary>
            /// Set inside PreprocessFailures before GetFailingPoints runs, because that method uses
            /// it to look up elements.
            /// </summary>
            Document _doc = null;

            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                failuresAccessor.DeleteAllWarnings();

                IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();

                // Keeps only messages whose definition id is in the resolvable error list, such as
                // a point pushed outside the surface.
                List<FailureMessageAccessor> pointNotInSurfaceMessages = failureMessages
                    .Where(x => _failureErrors.Any(y => y.Equals(x.GetFailureDefinitionId()))).ToList();

                // With no matching errors, Continue is returned and FailingPoints stays null, so
                // callers must check for null.
                if (!pointNotInSurfaceMessages.Any()) return FailureProcessingResult.Continue;

                _doc = failuresAccessor.GetDocument();
                // The points are read while the messages are still unresolved.
                FailingPoints = GetFailingPoints(pointNotInSurfaceMessages);

                // Resolving the matched errors allows the transaction to commit despite them.
                failuresAccessor.ResolveFailures(pointNotInSurfaceMessages);

                return FailureProcessingResult.ProceedWithCommit;
            }

            private List<XYZ> GetFailingPoints(List<FailureMessageAccessor> pointNotInSurfaceMessage)
            {
                // Builds the list as failing element ids, then elements, then geometry with
                // default Options, and keeps only Point objects. For example, one message naming
                // two elements that each hold one Point gives two XYZ values, and elements without
                // geometry add nothing.
                return pointNotInSurfaceMessage
                    .SelectMany(s => s.GetFailingElementIds())                               // Get IDs of the failing element
                    .Select(_doc.GetElement)                                                 // get the Element
                    .Select(s => s.get_Geometry(new Options()))                              // get geometry
                    .Where(s => s != null)                                                   // skip elements without geometry
                    .SelectMany(s => s.ToList())                                             // Convert to List of GeometryObject
                    .Where(x => x is Autodesk.Revit.DB.Point)                                // Filter Points
                    .Cast<Autodesk.Revit.DB.Point>()                                         // change type
                    .Select(s => s.Coord)                                                    // Extract XYZ
                    .ToList()
                ;
            }
        }


        /// <summary>
        /// Provides Toposolid IfailurePreprocessor interface implementation
        /// </summary>
        internal class ToposolidFailuresPreprocessor : IFailuresPreprocessor
        {
            public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
            {
                failuresAccessor.DeleteAllWarnings();

                IList<FailureMessageAccessor> failureMessages = failuresAccessor.GetFailureMessages();

                // Uses the same filter as the topography preprocessor but records no points.
                List<FailureMessageAccessor> pointNotInSurfaceMessages = failureMessages
                    .Where(x => _failureErrors.Any(y => y.Equals(x.GetFailureDefinitionId()))).ToList();

                // Returns Continue when none of the listed errors occur.
                if (!pointNotInSurfaceMessages.Any()) return FailureProcessingResult.Continue;

                failuresAccessor.ResolveFailures(pointNotInSurfaceMessages);

                return FailureProcessingResult.ProceedWithCommit;
            }
        }
    }
}
