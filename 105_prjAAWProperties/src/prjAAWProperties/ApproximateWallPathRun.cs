/*
 * Starts the wall path approximation from an external command. It rejects a missing or invalid
 * active UI document and family documents, then copies the application's short curve tolerance
 * into ApproximationDefaults. Target ids come from the current selection, filtered by a family
 * name parameter, or else from an interactive pick limited by WallSelectionFilter. The ids are
 * stored in the static WallApproximationHandler.PickedElements before the settings form opens.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CheckMulti;
using prjAAWProperties.Common;
using prjAAWProperties.Common.ViewsProcessing;
using prjAAWProperties.MVVM.Converters;
using prjAAWProperties.MVVM.VM;
using prjAAWProperties.Properties;

namespace prjAAWProperties
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class ApproximateWallPathRun : IExternalCommand
    {
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            var version = new clCheck(commandData.Application, System.Reflection.Assembly.GetExecutingAssembly().Location);
            var uiApp = commandData.Application;
            // The null-conditional chain makes a missing application, a missing active document or
            // a stale document object all end in Result.Failed.
            if (uiApp?.ActiveUIDocument?.IsValidObject != true) return Result.Failed;
            var uiDoc = uiApp.ActiveUIDocument;
            var doc = uiDoc.Document;
            if (doc.IsFamilyDocument) return Result.Failed;

            LanguageLoader.LoadTranslator();
            GetMaximumDistanceBetweenPoints(doc);

            // Keeps preselected elements that have a parameter named Resource.FamilyName holding
            // Resource.FamilyName as string or display value, or Resource.FamilyName1 as string;
            // elements without that parameter are dropped.
            List<ElementId> elementIdsSelected = uiDoc.Selection.GetElementIds().Select(doc.GetElement)
                .Where(p =>
                {
                    Element element = p as Element;
                    if (element == null) return false;
                    Parameter familyParameters = element.LookupParameter(Resource.FamilyName);
                    if (familyParameters == null) return false;
                    return familyParameters.AsString() == Resource.FamilyName || familyParameters.AsValueString() == Resource.FamilyName || familyParameters.AsString() == Resource.FamilyName1;
                })
                .Select(p => p.Id).ToList();


            if (!elementIdsSelected.Any())
            {
                try
                {
                    elementIdsSelected = GetSelectedIds(doc);
                }
                catch (Exception)
                {
                    // ignored
                }

                // Still empty means the pick was cancelled or returned nothing, so the command
                // fails without opening the form.
                if (!elementIdsSelected.Any()) return Result.Failed;
            }

            WallApproximationHandler.PickedElements = elementIdsSelected;
            clAAWProperties frmMain = new clAAWProperties();
            frmMain.ShowForm(uiApp);

            return Result.Succeeded;
        }

        /// <summary>
        /// Copies ShortCurveTolerance, the shortest curve length the Revit application accepts,
        /// into ApproximationDefaults.Tolerance.
        /// </summary>
        void GetMaximumDistanceBetweenPoints(Document doc)
        {
            ApproximationDefaults.Tolerance = doc.Application.ShortCurveTolerance;
        }

        private List<ElementId> GetSelectedIds(Document doc)
        {
            List<ElementId> elementIdsSelected = new List<ElementId>();
            try
            {
                UIDocument uidoc = new UIDocument(doc);
                if (uidoc != null)
                {
                    ViewHelpers.ActivateSupportedView(uidoc);
                }

                // PickObjects throws when the user presses Escape; the catch turns that or any
                // other exception into an empty list.
                elementIdsSelected =
                    uidoc.Selection.PickObjects(ObjectType.Element, new WallSelectionFilter(), Resource.PickObjectPrompt)
                        .Select(p => p.ElementId).ToList();
            }
            catch (Exception)
            {
                // ignored
            }

            return elementIdsSelected;

        }
    }
}
