using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using CheckMulti;
using ShapeByTopography.Common.DimensionCopierNS;
using ShapeByTopography.Entitites.FiltersFactoryNS;
using ShapeByTopography.Entitites.VersionCheckerNS;

namespace ShapeByTopography
{
    /// <summary>
    /// The command: after the licence check, shapes the selected floors by the topography surfaces
    /// of the document, in the active view.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public partial class clShapeByTopography
    {
        private const double _maxAccuracy = 20.0;
        private const double _maxNormalToleranceGrad = 10.0;

        private Result commandResult;
        private Common.DimensionCopierNS.DimensionCopier dimensionCopier;
        private Document document;
        private FiltersFactory filtersFactory;
        public string folderPath = @"Software\ShapeByTopography";
        private bool isRunning;
        private VersionChecker versionChecker;

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            try
            {
                new clCheck(uiApp, Assembly.GetExecutingAssembly().Location);
            }
            catch (UnauthorizedAccessException ex)
            {
                message = ex.Message;
                return Result.Failed;
            }

            Document doc = uiApp.ActiveUIDocument.Document;
            List<ElementId> floorIds = uiApp.ActiveUIDocument.Selection.GetElementIds().ToList();
            List<Mesh> meshes = new FilteredElementCollector(doc).OfClass(typeof(TopographySurface))
                .SelectMany(e => e.get_Geometry(new Options()).OfType<Mesh>()).ToList();
            return ShapeFloor(uiApp, false, floorIds, meshes, 0.0, doc.ActiveView.Id);
        }

        /// <summary>
        /// The progress window's cancel: rolls back the open transaction and its group, and marks the
        /// command cancelled.
        /// </summary>
        private System.Windows.Forms.DialogResult RollbackTransaction(Transaction transaction, TransactionGroup group)
        {
            if (transaction != null && transaction.HasStarted() && !transaction.HasEnded())
                transaction.RollBack();
            if (group != null && group.HasStarted() && !group.HasEnded())
                group.RollBack();
            commandResult = Result.Cancelled;
            return System.Windows.Forms.DialogResult.Cancel;
        }

        public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) => applicationData.ActiveUIDocument != null;
    }
}
