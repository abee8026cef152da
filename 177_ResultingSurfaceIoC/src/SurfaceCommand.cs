using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

[Transaction(TransactionMode.Manual)]
internal sealed class SurfaceCommand
{
    private INewLogger _logger;
    private UIApplication _uiApplication;
    private bool _isOpened;
    /// <summary>
    /// Fixed list of indices held by the command.
    /// </summary>
    private IList<int> _indices = new List<int> { 2, 3, 4, 5, 6, 7 };
}
