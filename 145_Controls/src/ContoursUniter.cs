using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;

internal sealed partial class ContoursUniter : IContoursUniter
{
    /// <summary>
    /// Adjusts contour points while the outlines are being joined; the document is set for each
    /// run.
    /// </summary>
    private readonly IContourPointAdjuster pointAdjuster;
    private Document _doc;
    public ContoursUniter(IContourPointAdjuster pointAdjuster) { this.pointAdjuster = pointAdjuster; }
}
