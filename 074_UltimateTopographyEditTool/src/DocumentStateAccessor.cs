using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
