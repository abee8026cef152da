/*
 * Registers a warning-severity Revit failure definition with localized text, and later posts that
 * failure into the active document. Init creates the definition and needs to run before Post so
 * the id the handler posts is registered. Post hands the work to an external event so the failure
 * is posted inside Revit's API context.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;
using Unity;

namespace InsertCivilData.Entities.MessagesManagerNS.MessagesEntities.LinkFileDeleteMessageNS
{
    internal class LinkFileDeleteMessage : IMessage
    {
        private Guid _guid = new Guid("00000000-0000-0000-0000-000000000000");

        public LinkFileDeleteMessage()
        {
        }

        public void Post()
        {
            // A new external event and handler are created on every Post; the handler carries a
            // FailureMessage for this class's definition id and runs once Revit processes the
            // raised event.
            ExternalEvent mrEvent = ExternalEvent.Create(new LinkFileDeleteMessageHandler(new FailureMessage(new FailureDefinitionId(_guid))));

            mrEvent.Raise();
        }

        public void Init()
        {
            string langValue = IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.MsgLinkFileDelete);
            FailureDefinition failDef = FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(_guid), FailureSeverity.Warning, langValue);
        }
    }
}
