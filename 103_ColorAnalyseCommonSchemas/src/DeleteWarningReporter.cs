/*
 * Defines a warning-level failure with localized text under one fixed id, and posts that warning
 * to a document when asked. The definition has to exist before the warning can be posted. The two
 * IDocumentUpdater overloads route to these two steps.
 */
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using System;

internal sealed class DeleteWarningReporter : IDocumentUpdater
{
    readonly IMultilangProvider ml;
    /// <summary>
    /// Both methods use this id, so the posted message always refers to the registered definition.
    /// </summary>
    readonly Guid msgDirectShapeDeleteGuid = new Guid("379b942b-c358-40c5-a6e1-6837ec5d2ffa");

    public DeleteWarningReporter(IMultilangProvider multiLang)
    {
        ml = multiLang;
    }

    public void CreateFailure()
    {
        FailureDefinition.CreateFailureDefinition(new FailureDefinitionId(msgDirectShapeDeleteGuid), FailureSeverity.Warning,
                                                    ml.GetText(MultiLangKey.MsgDirectShapeDeleteWarning));
    }

    public void PostFailure(Document doc)
    {
        doc.PostFailure(new FailureMessage(new FailureDefinitionId(msgDirectShapeDeleteGuid)));
    }

    void IDocumentUpdater.Update() => CreateFailure();

    void IDocumentUpdater.Update(Document document) => PostFailure(document);
}
