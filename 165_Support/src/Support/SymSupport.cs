/*
 * Revit external command behind the feedback button: it constructs clCheck with the application
 * and this assembly's path, then shows the support window modally and returns Succeeded after the
 * window closes.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.UI;
using CheckMulti;
using Newtonsoft.Json.Linq;
using Support.View;
using RvtButton = Autodesk.Revit.UI.RibbonButton;
using Environment = System.Environment;
using Path = System.IO.Path;

namespace Support
{
    /// <summary>
    /// Обратная связь.
    /// </summary>
    [Transaction(mode: TransactionMode.Manual)]
    [Regeneration(regenerationOption: RegenerationOption.Manual)]
    public class SymSupport : IExternalCommand
    {
        /// <inheritdoc />
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // The clCheck instance is not kept and only its constructor runs, before the window
            // opens.
            new clCheck(application: commandData.Application, Assembly.GetExecutingAssembly().Location);
            SupportWindow supportWindow = new SupportWindow();
            // ShowDialog blocks the command until the user closes the window.
            supportWindow.ShowDialog();
            return Result.Succeeded;
        }
    }
}
