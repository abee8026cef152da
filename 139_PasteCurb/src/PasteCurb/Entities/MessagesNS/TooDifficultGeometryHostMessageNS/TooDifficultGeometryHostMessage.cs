/*
 * Registers and posts a warning-severity failure with a localized caption. Initialise must run
 * first to create the definition under a fixed GUID. Post then posts a message for it with no
 * resolution and no failing elements.
 */
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.Entities.Dependency;
using PasteCurb.IoC;
using System.Collections.Generic;
using System;

namespace PasteCurb.Entities.MessagesNS.TooDifficultGeometryHostMessageNS;

public class TooDifficultGeometryHostMessage : ITooDifficultGeometryHostMessage, IRevitWarningMessage
{
    #region Implementation of IMessage

    private Guid GetId()
        => new("DF61F358-D40B-45F1-AB59-5D1D207F9877");

    public void Initialise()
    {
        var multiLangMan = IoCContainer.MainResolve<ILocalizationService>();
        var caption = multiLangMan.Translate2(MultiLangKey.fdHostGeometryIsTooComplexText);
        // Unlike the error messages, this definition has warning severity and no resolution type,
        // so no helper element is needed.
        FailureDefinition.CreateFailureDefinition(
            new FailureDefinitionId(GetId()),
            FailureSeverity.Warning,
            caption!
        );
    }

    public void Post(Document doc, IList<ElementId> idsToHighlight)
    {
        var failMessage = new FailureMessage(new FailureDefinitionId(GetId()));
        doc.PostFailure(failMessage);
    }

    #endregion
}
