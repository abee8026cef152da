using Autodesk.Revit.DB;

/// <summary>
/// Both overloads create a fresh ToolIdentity for each call; the first reads the payload and the
/// second writes it.
/// </summary>
internal sealed class DocumentStateAccessor : IPayloadAccessor
{
    public DocumentStateAccessor()
    {
    }
    public PayloadData AccessPayload(Document document)
    {
        return new ToolIdentity().cfn(document);
    }
    public void AccessPayload(Document document, PayloadData payload)
    {
        new ToolIdentity().cfn(document, payload);
    }
}
