using System;
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;

namespace PasteCurb.Messages
{
    /// <summary>
    /// Warning that not every created curb could be bound to a floor.
    /// </summary>
    public class MessageNotForAllBoundCurbs
    {
        public static Guid Guid { get; } = new Guid("62178B50-DAE6-4DB7-89FB-82477AF4B0C9");

        /// <summary>
        /// Failure definitions are registered at application start, before any Post.
        /// </summary>
        public static void Initialise()
        {
            var multiLanguageManager = IoCContainer.MainResolve<ILocalizationService>();

            var mes = multiLanguageManager.Translate2(MultiLangKey.fdCurbsHostedOnMultipleCategoryText);

            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid), FailureSeverity.Warning, mes);
        }

        public static void Post(Document doc)
        {
            doc.PostFailure(new FailureMessage(new FailureDefinitionId(Guid)));
        }
    }
}
