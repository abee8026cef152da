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

namespace ResultingSurfaceIoC.Services;

/// <summary>
/// The tool's work as the host runs it: its start, the creation of the resulting surface (with its window, or from the settings stored in the document) and its end.
/// </summary>
internal interface IRevitApplicationFacade
{
    void CreateResultingSurfaceModeless(UIApplication uiApplication);
    void OnStartUp(UIControlledApplication uiControlledApplication, bool isCodeCalled);
    void OnShutDown();
    void CreateResultingSurfaceWithoutInterface(UIApplication uiApplication);
}
