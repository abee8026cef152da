using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IStepHandler
{
    void HandleStep(ITopoElementWrapper p0, BoundaryLoop p1);
    /// <summary>
    /// One overload takes nothing.
    /// </summary>
    void HandleStep();
}
