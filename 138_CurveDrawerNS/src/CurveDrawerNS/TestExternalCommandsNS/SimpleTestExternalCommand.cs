using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System.Transactions;
using System.IO.Compression;
using Autodesk.Revit.DB.Structure;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using System.Windows;
using Point = Autodesk.Revit.DB.Point;
using System.Collections.Concurrent;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Creation;
using Autodesk.Windows;
using System.Runtime.ConstrainedExecution;
using static Autodesk.Revit.DB.SpecTypeId;

namespace CurveDrawerNS.TestExternalCommandsNS
{
    /// <summary>
    /// A test command with manual transactions; any model change must open its own transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SimpleTestExternalCommand : IExternalCommand
    {
        public SimpleTestExternalCommand() 
        {
           
        }

        /// <summary>
        /// Runs one drawing session of the drawer in the active view, on the plane of its sketch
        /// plane (or the ground plane), from no curves, and shows how it ended and how many curves
        /// it gave.
        /// </summary>
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var uiApplication = commandData.Application;
            var view = uiApplication.ActiveUIDocument.ActiveGraphicalView;
            var plane = view.SketchPlane?.GetPlane() ?? Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero);
            var manager = new CurveDrawerNS.PublicClassesNS.CurveDrawerManager();
            manager.Init(uiApplication);
            var result = manager.CurveDrawerSelectionProvider.Start(uiApplication, new System.Collections.Generic.List<Curve>(), plane);
            TaskDialog.Show(nameof(SimpleTestExternalCommand), $"{result.ExitType}: {result.Curves?.Count ?? 0}");
            return Result.Succeeded;
        }
    }
}
