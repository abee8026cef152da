/*
 * Reports intersecting split lines as a Revit failure rather than as a dialog. Init registers a
 * failure definition of Error severity under a fixed GUID, with the localized message as its text.
 * Post then posts a FailureMessage with that same id to the given document, so Init must run
 * before Post.
 */
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.Messages.SplitLinesIntersectMessageNS
{
    using System;
    using Autodesk.Revit.DB;

    internal class SpltLinesIntersectMessage
        : ISpltLinesIntersectMessage
    {
        /// <summary>
        /// Init and Post both build their FailureDefinitionId from this value, which is how each
        /// posted message finds the definition registered in Init.
        /// </summary>
        private Guid _guid = new Guid("12B8B99F-3299-4F8E-B11E-BDF1B743E64F");

        public void Init()
        {                        
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();

            // The text is read once, when the definition is created, so it reflects the
            // translation available at the time Init runs.
            var message = multiLangManager.GetValue(MultiLangKey.Message220SplitIntersectedSplitLinesBeforeProceeding);

            FailureDefinition.CreateFailureDefinition(
                new FailureDefinitionId(_guid),
                FailureSeverity.Error,
                message);
        }

        public void Post(Document doc)
        {
            var failureMessage = new Autodesk.Revit.DB.FailureMessage(new FailureDefinitionId(_guid));
            doc.PostFailure(failureMessage);
        }

    }
}
