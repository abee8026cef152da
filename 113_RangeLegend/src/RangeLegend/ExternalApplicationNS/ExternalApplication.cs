/*
 * Revit application entry point. At startup it registers the LegendElementUpdater singleton with
 * the controlled application, and at shutdown it does nothing.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using ColorAnalyseCommonSchemas.IoCContainerNS;
using System.Windows;
using RangeLegend.Views.RangeLegendSettings.VM;
using RangeLegend.Views.RangeLegendSettings.View;
using Autodesk.Revit.DB.Events;
using ColorAnalyseCommonSchemas.Misc;
using System.Windows.Interop;
using RangeLegend.EventsItems.Events;
using RangeLegend.EventsItems;
using ColorAnalyseCommonSchemas.Entities.ExtensibleStorages;
using RevitLegendGenerator.Entities.Options;
using RevitLegendGenerator.IoC;

namespace RangeLegend.ExternalApplicationNS
{
    public class ExternalApplication : IExternalApplication
    {
        public Result OnStartup(UIControlledApplication application)
        {
            // Registration happens once here at startup, before any command of the add-in runs.
            LegendElementUpdater.GetInstance().RegisterUpdater(application);
            return Result.Succeeded;
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            // Nothing registered at startup is removed here.
            return Result.Succeeded;
        }
    }
}
