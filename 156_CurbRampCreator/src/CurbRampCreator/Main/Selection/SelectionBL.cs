/*
 * Drives curb ramp picking in the active Revit document, and Init must run before anything else.
 * SelectionAuto and SelectionManual open a transaction group, set view visibility, re-highlight
 * the cached curves, run the picking and then roll the group back. This undoes model changes made
 * during picking, including the preview DirectShape, while the returned DataFromSelection keeps
 * the gathered data. The automatic path picks a curb host and a second point, then optionally a
 * final target, and builds a preview ramp solid in between.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using CurbRampCreator.Common;
using CurbRampCreator.Entities;
using CurbRampCreator.Filters.SelectionFilters;
using CurbRampCreator.Handlers;
using CurbRampCreator.Main.Selection.ManualSelection;
using CurbRampCreator.Main.Selection.ManualSelection.Entities;
using CurbRampCreator.Main.Selection.ManualSelection.Entities.FiltersFactory.SelectionFilters;
using Exception = System.Exception;

namespace CurbRampCreator.Main.Selection
{
    public class SelectionBL
    {
        /// <summary>
        /// This is set only by Init, so Init must be called before any picking method.
        /// </summary>
        private UIApplication _uiapp;
        private SelectionManager _selectionManager;
        private ConformToCurveSetter _conformToSetter;

        public SelectionBL()
        {
            
        }

        public DataFromSelection SelectionAuto()
        {
            var doc = _uiapp.ActiveUIDocument.Document;
            DataFromSelection model = null;

            using (var transGroup = new TransactionGroup(doc))
            {
                transGroup.Start(@"Поиск уклона вдоль бордюра");
                var graphicStyles = new GraphicStylesBL(_conformToSetter);
                graphicStyles.SetViewsVisibility(_uiapp);
                _selectionManager.ReHighlightAll();

                model = PickPointsAuto();
                // Rolling back undoes every transaction committed inside the group, such as the
                // visibility changes and the DirectShape made in BuildEnvelopingRamp; only the
                // in-memory model survives.
                transGroup.RollBack();
            }
            return model;
        }
        
        public DataFromSelection SelectionManual()
        {
            var doc = _uiapp.ActiveUIDocument.Document;
            DataFromSelection model = null;

            using (var transGroup = new TransactionGroup(doc))
            {
                transGroup.Start(@"Поиск уклона вдоль бордюра");
                var graphicStyles = new GraphicStylesBL(_conformToSetter);
                graphicStyles.SetViewsVisibility(_uiapp);
                _selectionManager.ReHighlightAll();

                // This follows the same flow as SelectionAuto, but the data comes from
                // SelectionBridge using the shared selection manager.
                model = PickPointsManual();
                transGroup.RollBack();
            }
            return model;
        }
        
        public DataFromSelection PickPointsAuto()
        {
            var doc = _uiapp.ActiveUIDocument.Document;
            var uidoc = _uiapp.ActiveUIDocument;

            DataFromSelection model = null;
            var selectionHandler = new CurbHostFilter();
            Reference firstPickedElementRef = null;
            
            

            try
            {
                // A cancelled or failed pick throws. The empty catch leaves the reference null,
                // and the method then returns a null model.
                firstPickedElementRef = uidoc.Selection.PickObject(ObjectType.PointOnElement, selectionHandler,
                        Localizer.Translate("Выберите бордюр, вдоль которого следует найти уклон!"));
            }
            catch (Exception e)
            {

            }

            if (firstPickedElementRef != null)
            {
                // The result is null when the picked host does not yield a valid edge set, and the
                // later picks are then skipped.
                model = _selectionManager.GetDataForBuildingRamp(doc, firstPickedElementRef);
                if (model == null)
                    return null;

                Reference secondPickedElementRef = null;
                // The filter is built around the first-pick model and exposes
                // TempDataFromSelection, which is merged into the model only if the second pick
                // returns a reference.
                var targetSelectionFilter = new CurbHostFilterSecond(doc, model);
                try
                {
                    secondPickedElementRef = uidoc.Selection.PickObject(ObjectType.PointOnElement, targetSelectionFilter,
                        Localizer.Translate("Выберите целевой объект для пандуса!"));
                }
                catch (Exception e)
                {

                }

                // If the second pick is cancelled, the model from the first pick is returned as it
                // stands.
                if (secondPickedElementRef != null)
                {
                    model.UpdateDataFromTemp(targetSelectionFilter.TempDataFromSelection);

                    var isRuleApplied = ApplicationSettings.CurbRampViewModel.SpecifyRampTarget;
                    if (isRuleApplied)
                    {
                        // This needs at least two entries in Points. The spline between them
                        // becomes the restricted curve set for the preview ramp solid.
                        var restrictedSplineForSuperEleRamp = model.HighlightedLoop.GetSplineBetweenPoints(model.Points[0], model.Points[1]);
                        BuildEnvelopingRamp(doc, model, restrictedSplineForSuperEleRamp);

                        // The third pick excludes the first picked host, which is matched by its
                        // id string.
                        var targetFilter = new CurbHostFilterTarget(model.PickedHostElement);
                        Reference thirdPickedElementRef = null;
                        try
                        {
                            // TargetPick is raised only for this pick. It is reset to None
                            // afterwards whether the pick succeeds or is cancelled, because the
                            // catch swallows the exception.
                            ApplicationSettings.TargetPick = TargetElementPick.TargetPick;
                            thirdPickedElementRef = uidoc.Selection.PickObject(ObjectType.PointOnElement, targetFilter,
                                Localizer.Translate("Выберите заключительный целевой объект вашего пандуса!"));
                        }
                        catch (Exception e)
                        {

                        }
                        ApplicationSettings.TargetPick = TargetElementPick.None;
                        if (thirdPickedElementRef != null)
                        {
                            // Only a completed third pick adds the target solid to the model.
                            model.GetSolidForTarget(doc, thirdPickedElementRef);
                        }
                    }
                }
            }

            return model;
        }

        public DataFromSelection PickPointsManual()
        {
            var doc = _uiapp.ActiveUIDocument.Document;
            var uidoc = _uiapp.ActiveUIDocument;

            DataFromSelection model = null;
           
            model = SelectionBridge.PickRampData(_uiapp, _selectionManager);
            return model;
        }
        private void BuildEnvelopingRamp(Document doc, DataFromSelection model, List<Curve> restrictedCurves)
        {
            // EnvRampSolid derives a closed contour and an extrusion distance from the restricted
            // curves and the model; the contour is extruded along the Z axis.
            var contourBuilder = new EnvRampSolid(doc, restrictedCurves, model);
            Solid rampSolid = null;
            try
            {
                rampSolid = GeometryCreationUtilities.CreateExtrusionGeometry(
                    new List<CurveLoop> { contourBuilder.SolidContour }, XYZ.BasisZ, contourBuilder.ExtrusionDistance);
            }
            catch (Exception)
            {

            }

            // If the extrusion throws, the solid stays null and the document is left unchanged.
            if (rampSolid == null)
                return;

            using (Transaction transactionEnv = new Transaction(doc))
            {
                transactionEnv.Start("Трасса нового пандуса");
                // A DirectShape is created once per model as a generic model with a line style
                // applied. Later calls reuse it, and SetShape replaces its geometry.
                if (model.DirectShapeEntity == null)
                {
                    model.DirectShapeEntity = DirectShape.CreateElement(doc, new ElementId(BuiltInCategory.OST_GenericModel));
                    InterfaceUtils.SetLineStyleForDSElement(doc, model.DirectShapeEntity);
                }

                model.DirectShapeEntity.SetShape(new GeometryObject[] { rampSolid });

                transactionEnv.Commit();
                // The contour builder is stored only after a successful commit, so the model's
                // solid data matches the shape just written.
                model.DirectShapeSolidData = contourBuilder;
            }

        }

        /// <summary>
        /// Builds a fresh ConformToCurveSetter for the active document and a SelectionManager that
        /// shares it; Reset leaves the manager's cache empty.
        /// </summary>
        public void Init(UIApplication uiapp)
        {
            _uiapp = uiapp;
            _conformToSetter = new ConformToCurveSetter();
            _conformToSetter.Init(uiapp.ActiveUIDocument.Document);
            _selectionManager = new SelectionManager(_conformToSetter);
            _selectionManager.Reset();
        }
    }
}
