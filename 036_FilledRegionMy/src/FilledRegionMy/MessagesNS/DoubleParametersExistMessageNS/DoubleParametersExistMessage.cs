/*
 * Registers and posts a Revit warning failure keyed by a fixed GUID. Initialise must run before
 * Post, because Post only builds a message from the same definition id. Initialise swallows any
 * exception from registration, so a repeated call after the definition exists does not fail.
 */
using System;
using Autodesk.Revit.DB;

namespace FilledRegionMy.MessagesNS.DoubleParametersExistMessageNS
{
    public static class DoubleParametersExistMessage
    {
        private static Guid GetGuid()
        {
            return new Guid("062fef50-823f-43d4-8e16-11a253537aaf");
        }

        public static void Initialise()
        {
            FailureDefinitionId newid = new FailureDefinitionId(GetGuid());

            // Try to prevent exception meaning definition already exists.
            try
            {
                FailureDefinition.CreateFailureDefinition(newid, FailureSeverity.Warning, AppResources.GetString("fdDoublingOfParameters"));
            }
            catch
            {
                // already exists
            }
        }

        public static void Post(Document doc)
        {
            FailureMessage failureMsg = new FailureMessage(new FailureDefinitionId(GetGuid()));
            // PostFailure needs an open transaction on the document, which MessagePoster opens
            // around this call.
            doc.PostFailure(failureMsg);
        }
    }
}
