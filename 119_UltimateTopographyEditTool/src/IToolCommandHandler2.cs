using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

/// <summary>
/// What the tool calls on MainWindowPresenter, its implementation.
/// </summary>
internal interface IToolCommandHandler2
{
    void ExecuteCommand(UIApplication application);
    void Undo();
    nint GetWindowHandle();
}
