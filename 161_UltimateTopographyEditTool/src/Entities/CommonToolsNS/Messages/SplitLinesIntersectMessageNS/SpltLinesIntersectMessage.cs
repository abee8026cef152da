/*
 * Delivers the same localized text as a Revit error instead of a dialog. Init registers a failure
 * definition with error severity under _guid. Post posts a message with that id and no failing
 * elements to the given document, so Init has to run before any Post.
 */
using Autodesk.Revit.DB;
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class SpltLinesIntersectMessage : ISpltLinesIntersectMessage
    {
        private Guid _guid = new Guid("0FA6C224-0E86-4BF5-A1FB-AC8FD2A80497");

        public void Init()
        {
            string message = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.harold_d_egan_jr_PC_0060);

            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid),
                FailureSeverity.Error, message);
        }

        public void Post(Document doc)
        {
            FailureMessage failureMessage = new FailureMessage(new FailureDefinitionId(_guid));

            doc.PostFailure(failureMessage);
        }
    }
}
