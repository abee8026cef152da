/*
 * Registers a warning-level Revit failure definition for overlapping railings under a fixed Guid,
 * and posts that failure against a set of elements so they are highlighted. Post refers to the
 * definition by the same Guid, so Initialise has to run before Post.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using static System.Guid;
using static PasteRailing.Properties.lang;

namespace PasteRailing.Messages
{
    public class OverlayRailingsMessage
    {
        public static Guid Guid { get; } = Parse("9e52352b-5bb8-46c7-9096-913e3601ec81");

        public static void Initialise()
        {
            var failureDefId = new FailureDefinitionId(Guid);
            FailureDefinition.CreateFailureDefinition(failureDefId, FailureSeverity.Warning,
                fdRailingsAreOverlappingText);
        }

        public static void Post(Document doc, IList<ElementId> elemIdsForHighlite)
        {
            try
            {
                // Duplicates are removed before the ids are attached, so an id passed twice is
                // listed only once.
                var elementIdsForDisplay = elemIdsForHighlite.Distinct().ToList();
                var failureDef = new FailureMessage(new FailureDefinitionId(Guid));
                failureDef.SetFailingElements(elementIdsForDisplay);
                doc.PostFailure(failureDef);
            }
            catch (Exception)
            {
                // If posting under the fixed Guid throws, the same message is retried with a newly
                // generated id. Any exception from that retry is swallowed, so Post itself never
                // throws.
                try
                {
                    var guid = System.Guid.NewGuid();
                    var elementIdsForDisplay = elemIdsForHighlite.Distinct().ToList();
                    var failureDefId = new FailureDefinitionId(guid);
                    var failureDef = new FailureMessage(failureDefId);
                    failureDef.SetFailingElements(elementIdsForDisplay);
                    doc.PostFailure(failureDef);
                }
                catch
                {
                    // ignored
                }
            }
        }
    }
}
