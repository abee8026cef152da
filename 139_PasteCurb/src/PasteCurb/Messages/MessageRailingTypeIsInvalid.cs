using System;
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;

namespace PasteCurb.Messages
{
    /// <summary>
    /// Warning that curbs lost their data because their railing type no longer holds a usable profile.
    /// </summary>
    public class MessageRailingTypeIsInvalid
    {
        public static Guid Guid { get; } = new Guid("7299F95F-48F2-4E18-AB10-0BEB79DC32AA");

        /// <summary>
        /// Failure definitions are registered at application start, before any Post.
        /// </summary>
        public static void Initialise()
        {
            var multiLanguageManager = IoCContainer.MainResolve<ILocalizationService>();

            var mes = multiLanguageManager.Translate2(MultiLangKey.fdRailingsTypesBecameInvalidText);

            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid), FailureSeverity.Warning, mes);
        }

        public static void Post(Document doc)
        {
            doc.PostFailure(new FailureMessage(new FailureDefinitionId(Guid)));
        }
    }
}
