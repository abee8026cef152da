using Autodesk.Revit.UI;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal interface IEventExecutor
{
    void Execute(UIApplication p0);
    void Execute();
    /// <summary>
    /// Execute and cancel form a pair.
    /// </summary>
    void Cancel();
}
