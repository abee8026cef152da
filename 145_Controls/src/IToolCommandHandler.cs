using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IToolCommandHandler
{
    void HandleCommand(UIApplication p0);
    /// <summary>
    /// Pairs a point with a line kind.
    /// </summary>
    void HandleCommand(XYZ p0, Controls.LineKind p1);
    void ResetTool();
    void HandleCommand(CurveAnchor p0);
    void HandleCommand(Curve p0);
    void ClearTool();
    /// <summary>
    /// The only overload returning a result, a bool for the element.
    /// </summary>
    bool HandleCommand(Element p0);
    void StopTool();
    void FinishTool();
}
