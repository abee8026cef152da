using Autodesk.Revit.DB;
using PlantingAreaSchedule.Entities.FindMyHostDefinerNS.VisibilityDefinerNS.RevitExporterNS;

namespace PlantingAreaSchedule; // the planting area schedule's own classes: other parts hold global classes of the same names

/// <summary>
///     ポイント処理付きエクスポートコンテキスト
/// </summary>
internal sealed class SkipPointExportContext : ExporterInstance, IModelExportContext, IExportContextBase, IExportContext
{
    /// <summary>
    ///     エクスポーターインスタンス構築
    /// </summary>
    /// <param name="document"></param>
    /// <param name="elementFilter"></param>
    public SkipPointExportContext(Document document, ElementFilter? elementFilter) : base(document,
        elementFilter)
    {
    }

    #region implement

    /// <summary>
    ///     ポイント
    /// </summary>
    public RenderNodeAction OnPoint(PointNode point)
    {
        // Point nodes are passed over with Proceed and nothing is collected from them here.
        return RenderNodeAction.Proceed;
    }

    #endregion
}
