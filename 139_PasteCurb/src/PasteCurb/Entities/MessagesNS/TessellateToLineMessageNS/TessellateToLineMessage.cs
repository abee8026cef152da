/*
 * Registers and posts an error-severity failure about setting a railing host, resolved by deleting
 * a helper element. Initialise must run first to create the definition under a fixed GUID with
 * localized caption and resolution text. Post creates the helper through WarningTools, attaches
 * the delete resolution, marks the given ids as failing elements and posts the message.
 */
using System;
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Dependency;
using PasteCurb.IoC;
using System.Collections.Generic;

namespace PasteCurb.Entities.MessagesNS.TessellateToLineMessageNS;

public class TessellateToLineMessage : ITessellateToLineMessage, IRevitWarningMessage
{
    #region Implementation of IMessage

    /// <summary>
    /// The same GUID in Initialise and Post ties the posted message to its definition.
    /// </summary>
    private Guid GetId()
        => new("FC1C464C-B2D3-4C0F-AB70-2F1C953E320D");

    public void Initialise()
    {
        var multiLangMan = IoCContainer.MainResolve<ILocalizationService>();
        var caption = multiLangMan.Translate2(MultiLangKey.fdUnableSetRailingHostText);
        var result = multiLangMan.Translate2(MultiLangKey.fdCaptionConvertBoundary);
        FailureDefinition.CreateFailureDefinition(
            new FailureDefinitionId(GetId()),
            FailureSeverity.Error,
            caption
        ).AddResolutionType(FailureResolutionType.DeleteElements, result, typeof(DeleteElements));
    }

    public void Post(Document doc, IList<ElementId> idsToHighlight)
    {
        var elemToDel = WarningTools.CreateElemToDelete(doc);
        var failMessage = new FailureMessage(new FailureDefinitionId(GetId()));
        failMessage.AddResolution(FailureResolutionType.DeleteElements,
            DeleteElements.Create(doc, elemToDel.Id));
        // These ids are reported as the failing elements of the message.
        failMessage.SetFailingElements(idsToHighlight);
        doc.PostFailure(failMessage);
    }

    #endregion
}
