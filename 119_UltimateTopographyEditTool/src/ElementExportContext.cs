using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <inheritdoc />
internal sealed class ElementExportContext : ReferenceExportContext, IModelExportContext {
    public ElementExportContext(Document doc, ElementFilter exclusionFilter) : base(doc, exclusionFilter) { }

    /// <summary>
    /// Proceed lets the export keep walking into point nodes instead of skipping them.
    /// </summary>
    public RenderNodeAction OnPoint(PointNode node) {
        return RenderNodeAction.Proceed;
    }
}
