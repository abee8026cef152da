using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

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
