/*
 * Registers and posts a document-corruption failure whose text comes from the multi-language
 * manager. Initialise registers the definition under a fixed Guid and must run before Post. Post
 * then posts a bare failure with no resolutions or failing elements into the given document.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.MessagePosterNS.Messages
{
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class TopoLessThanThreePointsMessage:IMessage
    {
        /// <summary>
        /// A new Guid is built on each read, but its value is always the same, so Initialise and
        /// Post agree.
        /// </summary>
        public Guid Guid => new Guid("277EB075-28F1-4480-831B-8FD405619F62");
        
        public void Initialise()
        {
            IMultiLangManager lang = IoCContainer.ResolveMain<IMultiLangManager>();
            string message = lang.GetValue(MultiLangKey.ToposolidNotAllowedInThisVersion);
            FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(Guid), FailureSeverity.DocumentCorruption, message);
        }

        public void Post(Document doc)
        {
            var failure = new FailureMessage(new FailureDefinitionId(Guid));
            doc.PostFailure(failure);
        }
    }
}
