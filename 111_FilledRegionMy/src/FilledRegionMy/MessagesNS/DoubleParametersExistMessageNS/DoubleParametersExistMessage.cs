/*
 * Registers and posts one warning failure under a fixed GUID. Initialise defines the warning with
 * localized text and swallows any error from registration; Post sends a message with the same id
 * to a document, and MessagePoster calls it inside an open transaction.
 */
using System;
using Autodesk.Revit.DB;

namespace FilledRegionMy.MessagesNS.DoubleParametersExistMessageNS
{
    public static class DoubleParametersExistMessage
    {
        private static Guid GetGuid()
        {
            return new Guid("5A434F16-D375-4641-9F0A-F309A3171010");
        }
        
        public static void Initialise()
        {
            FailureDefinitionId failureDefinitionId = new FailureDefinitionId(GetGuid());
            
            try
            {
                FailureDefinition.CreateFailureDefinition(failureDefinitionId, FailureSeverity.Warning, Localizer.Translate("fdDoublingOfParameters"));
            }
            catch
            {
                /*ignored*/
            }
        }
        public static void Post(Document doc)
        {
            FailureMessage failureMessage = new FailureMessage(new FailureDefinitionId(GetGuid()));
            doc.PostFailure(failureMessage);
        }

    }
}
