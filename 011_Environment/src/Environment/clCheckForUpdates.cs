/*
 * Revit external command marked for manual transaction and regeneration modes. Its Execute returns
 * Succeeded immediately, leaving the message, the element set and the model untouched.
 */
using System;
using System.Windows;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using Newtonsoft.Json;
using System.Net.Http;

namespace Environment
{
    [TransactionAttribute(TransactionMode.Manual)]
    [RegenerationAttribute(RegenerationOption.Manual)]
    public class clCheckForUpdates : IExternalCommand
    {
        private UIApplication m_app;
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            return Result.Succeeded;
        }
    }
}
