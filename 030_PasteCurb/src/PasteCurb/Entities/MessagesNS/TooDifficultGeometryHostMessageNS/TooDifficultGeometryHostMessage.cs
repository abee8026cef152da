/*
 * Registers a warning-severity failure with localized text and no resolution, then posts it with
 * no failing elements attached. Initialise must have registered the GUID before Post is called.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Common.MultilangManagerNS;
using PasteCurb.IoC;

namespace PasteCurb.Entities.MessagesNS.TooDifficultGeometryHostMessageNS;

public class TooDifficultGeometryHostMessage : ITooDifficultGeometryHostMessage, IRevitWarningMessage
{
    private Guid guid()
    {
        return new Guid("59c3d3d8-3fd9-4844-a9a8-b2bc563b87ea");
    }

    public void Initialise()
    {
        var langManager = IoCContainer.MainResolve<IMultiLangService>();

        var text = langManager.GetLocalText(MultiLangKey.fdHostGeometryIsTooComplexText);

        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(guid()),
            FailureSeverity.Warning, text);
    }

    public void Post(Document doc, IList<ElementId> idsToHighlight)
    {
        var failureMessage = new FailureMessage(new FailureDefinitionId(guid()));
        doc.PostFailure(failureMessage);
    }
}
