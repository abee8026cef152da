using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
/// 3D export context. Point nodes are always passed through so traversal continues.
/// </summary>
internal sealed class ModelExportContext : ExporterInstance, IModelExportContext
{
    public ModelExportContext(Document document, ElementFilter filter) : base(document, filter)
    {
    }

    /// <summary>
    /// Proceed keeps export going past point nodes.
    /// </summary>
    public RenderNodeAction OnPoint(PointNode node)
    {
        return RenderNodeAction.Proceed;
    }
}
