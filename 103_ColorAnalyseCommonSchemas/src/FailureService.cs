/*
 * Registers a Warning failure definition under a fixed GUID with the localized "not all elements
 * are visible" text, and posts that warning to a document. Both steps build the id from the same
 * GUID, so the definition must be created before any post.
 */
using System;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas;
using ColorAnalyseCommonSchemas.Entities.MultilangManagerNS;
using ColorAnalyseCommonSchemas.IoCContainerNS;

internal sealed class FailureService : IDocumentInitializer
{
    public FailureService()
    {

    }

    private Guid GetGuidForFailureDefinition()
    {
        return new Guid(Constants.FailureDefinitionGuidString);
    }

    public void CreateFailureDefinition()
    {
        // The text is resolved once, in whatever language the provider has at creation time.
        string failureMessageString = IoCContainer.ResolveMain<IMultilangProvider>().
            GetText(MultiLangKey.MsgNotAllElementsAreVisible);
        FailureDefinition.CreateFailureDefinition(
            new FailureDefinitionId(GetGuidForFailureDefinition()),FailureSeverity.Warning, failureMessageString);
    }

    public void PostFailureMessage(Document doc)
    {
        FailureMessage fm = new FailureMessage(new FailureDefinitionId(GetGuidForFailureDefinition()));
        doc.PostFailure(fm);
    }

    void IDocumentInitializer.Initialize() => CreateFailureDefinition();

    void IDocumentInitializer.Initialize(Document document) => PostFailureMessage(document);
}
