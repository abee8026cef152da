using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.SaveDialogNS;
using ResultingSurfaceIoC.Entities.TopElementCleanerNS;
using ResultingSurfaceIoC.Services.Common;
using ResultingSurfaceIoC.Services;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Threading;
using System.Windows;
using System;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The tool's work as the host runs it: start, selection, creation of the surface, and release.
/// </summary>
internal interface IRevitApplicationFacade
{
    void OnStartUp(UIControlledApplication uiControlledApplication, bool isCodeCalled);
}
