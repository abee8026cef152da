/*
 * Runs the curb-ramp commands against Revit: dispatching point picking by the current mode,
 * undo/redo of ramp states, and opening the ramp form. Both picking paths follow the same chain.
 * They take a selection from SelectionBL and read slope, offset, height, family and material
 * settings from ApplicationSettings.CurbRampViewModel. They then check the selection and call
 * RampPointsCalculationBL in a fixed order: initialize points, find start points, check
 * elevations, find the remaining points, and add them to the element. Each check that fails stops
 * the chain, and most failures show an error dialog. On success the view model's OK button and
 * undo/redo status are updated, so the window's state depends on these calls completing.
 */
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.UI;
using CurbRampCreator.CurbRampCreatorView;
using CurbRampCreator.CurbRampCreatorView.Controls;
using CurbRampCreator.Entities;
using CurbRampCreator.FailureHandling;
using CurbRampCreator.Handlers;
using CurbRampCreator.Main.Selection;
using CurbRampCreator.PressKeyNS;
using View = Autodesk.Revit.DB.View;

namespace CurbRampCreator.Main
{
    public static class Modes
    {
        /// <summary>
        /// Chooses the picking path from ApplicationSettings.CurrentState: TwoPointsAutoMode calls
        /// the automatic path with hasRampFlares false, TwoPointsWithoutFlaresAutoMode calls it
        /// with true, and any other state falls through to manual picking.
        /// </summary>
        public static void CurbCreatorMode(UIApplication uiapp)
        {
            bool conditionExpression = ApplicationSettings.CurrentState == RequestId.TwoPointsAutoMode;
            if (conditionExpression)
            {
                SelectPointsCurbRampCreatorAuto(uiapp, false);
            }
            else
            {
                conditionExpression = ApplicationSettings.CurrentState == RequestId.TwoPointsWithoutFlaresAutoMode;
                if (conditionExpression)
                {
                    SelectPointsCurbRampCreatorAuto(uiapp, true);
                }
                else
                {
                    SelectPointsCurbRampCreatorManual(uiapp);
                }
            }
        }

        /// <summary>
        /// Выбор StartPoint, EndPoint в ручную
        /// </summary>
        /// <param name="uiapp"></param>
        private static void SelectPointsCurbRampCreatorManual(UIApplication uiapp)
        {
            // Stays null when the user's pick yields nothing; the method then returns without a
            // message.
            DataFromSelection dataFromSelection = null;
            var document = uiapp.ActiveUIDocument.Document;
            RampPoints rampPoints;
            double runningSlope;
            bool isRampAssemblyTarget;

            var selectionControl = new SelectionBL();
            // Passed unchanged to SearchingOtherPointsForRampManual as its tolerance argument;
            // this method does not interpret it.
            double acceptableDiffBetweenRunninSlopeAndCurbElevation = 0.016;
            // Init must run before PickPointsManual so the selection object has the application it
            // works on.
            selectionControl.Init(uiapp);
            dataFromSelection = selectionControl.PickPointsManual();
            // Settings are read after picking, so values changed in the form while the user was
            // picking are the ones used.
            isRampAssemblyTarget = ApplicationSettings.CurbRampViewModel.SpecifyRampTarget;
            runningSlope = ApplicationSettings.CurbRampViewModel.RunningSlope;
            double FlareLateralSlope = ApplicationSettings.CurbRampViewModel.FlareLateralSlope;
            double flare = ApplicationSettings.CurbRampViewModel.OffsetFromTarget;
            double rampHeight = ApplicationSettings.CurbRampViewModel.RampHeight;
            bool isFamilyPlaced = ApplicationSettings.CurbRampViewModel.PlaceRampFamily;
            ElementId envelopeMaterialId = ApplicationSettings.CurbRampViewModel.EnvFaceMaterialId;

            bool conditionExpression = dataFromSelection != null;

            if (conditionExpression)
            {
                // A false result here gives the "reference element is pinned" dialog at the end of
                // this branch.
                bool editable = dataFromSelection.IsHostElementIsEditable(uiapp);
                if (editable)
                {
                    // The second argument false marks a manual selection; the automatic path
                    // passes true. An invalid selection returns silently, with no dialog from this
                    // method.
                    bool valid = dataFromSelection.IsDataValid(isRampAssemblyTarget, false);

                    if (valid)
                    {
                        // InitData must run before point initialization, which reads the data it
                        // prepares.
                        dataFromSelection.InitData(uiapp);

                        rampPoints = RampPointsCalculationBL.InitializeRampPointsManual(dataFromSelection);

                        // Both sides need a top starting point; if either is null, the chain stops
                        // with the "not enough Ramp Points" dialog.
                        conditionExpression = rampPoints.LeftSide.StartingPointTop != null && rampPoints.RightSide.StartingPointTop != null;

                        if (conditionExpression)
                        {
                            // Fills in the bottom starting points on rampPoints in place, using
                            // the target flag, ramp height and offset; the next check reads the
                            // result.
                            RampPointsCalculationBL.SearchingStartPointsForRamp(uiapp, rampPoints, isRampAssemblyTarget, rampHeight, flare, dataFromSelection);


                            // A null bottom point on either side selects one of two dialogs below,
                            // depending on whether a ramp target was specified.
                            conditionExpression = rampPoints.LeftSide.StartingPointBot != null && rampPoints.RightSide.StartingPointBot != null;

                            if (conditionExpression)
                            {
                                // Confirms the host element can take the computed elevations
                                // before any geometry is changed.
                                bool setElevation = dataFromSelection.CheckIfCanSetElevationForCurrentHostObject(uiapp, rampPoints);

                                if (setElevation)
                                {
                                    // The manual variant of the start/end elevation check, run
                                    // against the chosen running slope; false gives the "distance
                                    // between Ramp Points" dialog.
                                    bool conditionElevation = RampPointsCalculationBL.CheckIfThereIsNoDifferenceBetweenStartEndElevationManual(uiapp, rampPoints, runningSlope);

                                    if (conditionElevation)
                                    {
                                        // Completes the remaining points on rampPoints in place
                                        // before they are written to the element.
                                        RampPointsCalculationBL.SearchingOtherPointsForRampManual(uiapp, rampPoints, runningSlope, acceptableDiffBetweenRunninSlopeAndCurbElevation, FlareLateralSlope, dataFromSelection);

                                        string message = string.Empty;

                                        // The floor-thickness warning handler is attached only for
                                        // the duration of AddPointsToElement and detached straight
                                        // after, so other operations' failure processing is not
                                        // affected.
                                        uiapp.Application.FailuresProcessing += DeleteWarnings.DeleteFloorThicknessWarning;
                                        // Returns false on failure and may fill message; an empty
                                        // message falls back to the generic dialog below.
                                        bool points = RampPointsCalculationBL.AddPointsToElement(uiapp, dataFromSelection, rampPoints, isFamilyPlaced, envelopeMaterialId, out message);
                                        uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteFloorThicknessWarning;

                                        if (points)
                                        {
                                            // On success, enables OK and refreshes undo/redo state
                                            // so the form reflects the new transaction.
                                            ApplicationSettings.CurbRampViewModel.IsOkEnabled = true;
                                            ApplicationSettings.CurbRampViewModel.UpdateUndoRedoStatusAfterTransaction();
                                        }
                                        else
                                        {
                                            if (string.IsNullOrEmpty(message))
                                            {
                                                MessageBox.Show("Добавить элемент не удалось. \r\n" +
                                                                Localizer.Translate("Обратитесь в службу поддержки PrideDor"), Localizer.Translate("Добавление бордюрного пандуса"),
                                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                            else
                                            {
                                                MessageBox.Show(message, Localizer.Translate("Добавление бордюрного пандуса"),
                                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("Формирование элемента невозможно, так как расстояние между созданными Ramp Points не соответствует заданным параметрам. \r\n" +
                                                        Localizer.Translate("Обратитесь в службу поддержки PrideDor"), Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Формирование элемента невозможно, так как не удалось задать параметры для текущей основы элемента. \r\n" +
                                                    Localizer.Translate("Обратитесь в службу поддержки PrideDor"), Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else if (isRampAssemblyTarget)
                            {
                                MessageBox.Show("Добавить Ramp Target невозможно. \r\n" + 
                                                Localizer.Translate("Установите Ramp Target за пределами юзабилити ссылки на линии поворота"), 
                                    Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                MessageBox.Show("Добавить Ramp Start в указанную точку невозможно.\r\n" + 
                                                Localizer.Translate("Указанная точка находится за пределами юзабилити ссылки на линии поворота"),
                                    Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Недостаточно созданных Ramp Points для формирования элемента. \r\n" +
                                            Localizer.Translate("Обратитесь в службу поддержки PrideDor"), Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Формирование элемента невозможно, так как один из элементов-ссылок закреплен\r\n" + 
                                    Localizer.Translate("Обратитесь в службу поддержки PrideDor"), Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Добавление пандуса в AutoMode
        /// </summary>
        /// <param name="uiapp"></param>
        private static void SelectPointsCurbRampCreatorAuto(UIApplication uiapp, bool hasRampFlares)
        {
            // Follows the same chain as the manual path, but uses the automatic selection and the
            // non-manual calculation methods, and passes hasRampFlares to the point search.
            DataFromSelection dataFromSelection = null;

            RampPoints rampPoints;
            bool isRampAssemblyTarget;

            // Always false in this method, so InitializeRampPoints is never asked to skip flares
            // from here; flare handling is controlled only through hasRampFlares further on.
            bool initWithoutFlares = false;
            var selectionControl = new SelectionBL();
            double acceptableDiffBetweenRunninSlopeAndCurbElevation = 0.016;
            selectionControl.Init(uiapp);
            // SelectionAuto replaces manual picking; a null result ends the method silently.
            dataFromSelection = selectionControl.SelectionAuto();
            isRampAssemblyTarget = ApplicationSettings.CurbRampViewModel.SpecifyRampTarget;
            double runningSlope = ApplicationSettings.CurbRampViewModel.RunningSlope;
            double FlareLateralSlope = ApplicationSettings.CurbRampViewModel.FlareLateralSlope;
            double flare = ApplicationSettings.CurbRampViewModel.OffsetFromTarget;
            double rampHeight = ApplicationSettings.CurbRampViewModel.RampHeight;
            bool isFamilyPlaced = ApplicationSettings.CurbRampViewModel.PlaceRampFamily;
            ElementId envelopeMaterialId = ApplicationSettings.CurbRampViewModel.EnvFaceMaterialId;

            bool conditionExpression = dataFromSelection != null;

            if (conditionExpression)
            {
                bool editable = dataFromSelection.IsHostElementIsEditable(uiapp);
                if (editable)
                {
                    // The second argument true marks this as the automatic selection for
                    // validation.
                    bool valid = dataFromSelection.IsDataValid(isRampAssemblyTarget, true);

                    if (valid)
                    {
                        dataFromSelection.InitData(uiapp);

                        // Both sides need a top starting point before the start-point search can
                        // run.
                        rampPoints = RampPointsCalculationBL.InitializeRampPoints(dataFromSelection, initWithoutFlares);

                        conditionExpression = rampPoints.LeftSide.StartingPointTop != null && rampPoints.RightSide.StartingPointTop != null;

                        if (conditionExpression)
                        {
                            // The same start-point search as the manual path, filling the bottom
                            // starting points in place.
                            RampPointsCalculationBL.SearchingStartPointsForRamp(uiapp, rampPoints, isRampAssemblyTarget, rampHeight, flare, dataFromSelection);


                            conditionExpression = rampPoints.LeftSide.StartingPointBot != null && rampPoints.RightSide.StartingPointBot != null;

                            if (conditionExpression)
                            {
                                bool setElevation = dataFromSelection.CheckIfCanSetElevationForCurrentHostObject(uiapp, rampPoints);

                                if (setElevation)
                                {

                                    // The non-manual elevation check; false stops the chain with
                                    // the "distance between Ramp Points" dialog.
                                    bool conditionElevation = RampPointsCalculationBL.CheckIfThereIsNoDifferenceBetweenStartEndElevation(uiapp, rampPoints, runningSlope);

                                    if (conditionElevation)
                                    {
                                        // Unlike the manual variant, this receives hasRampFlares,
                                        // the only place where the mode chosen in CurbCreatorMode
                                        // changes the calculation.
                                        RampPointsCalculationBL.SearchingOtherPointsForRamp(uiapp, rampPoints, runningSlope, hasRampFlares, acceptableDiffBetweenRunninSlopeAndCurbElevation, FlareLateralSlope, dataFromSelection);

                                        string message = string.Empty;

                                        // The warning handler is attached and detached around the
                                        // single AddPointsToElement call, as in the manual path.
                                        uiapp.Application.FailuresProcessing += DeleteWarnings.DeleteFloorThicknessWarning;
                                        bool points = RampPointsCalculationBL.AddPointsToElement(uiapp, dataFromSelection, rampPoints, isFamilyPlaced, envelopeMaterialId, out message);
                                        uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteFloorThicknessWarning;

                                        if (points)
                                        {
                                            ApplicationSettings.CurbRampViewModel.IsOkEnabled = true;
                                            ApplicationSettings.CurbRampViewModel.UpdateUndoRedoStatusAfterTransaction();
                                        }
                                        else
                                        {
                                            // The generic dialog text here differs from the manual
                                            // path's fallback text.
                                            if (string.IsNullOrEmpty(message))
                                            {
                                                MessageBox.Show("Требуемые фактические данные для расчета отсутствуют. \r\n" + 
                                                                Localizer.Translate("Обратитесь в службу поддержки PrideDor"), 
                                                    Localizer.Translate("Добавление бордюрного пандуса"),
                                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                            else
                                            {
                                                MessageBox.Show(message, Localizer.Translate("Добавление бордюрного пандуса"),
                                                    MessageBoxButton.OK, MessageBoxImage.Error);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show(
                                            "Формирование элемента невозможно, так как расстояние между созданными Ramp Points не соответствует заданным параметрам. \r\n" + 
                                            Localizer.Translate("Обратитесь в службу поддержки PrideDor"),
                                            Localizer.Translate("Добавление бордюрного пандуса"),
                                            MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Формирование элемента невозможно, так как не удалось задать параметры для текущей основы элемента. \r\n" + 
                                                    Localizer.Translate("Обратитесь в службу поддержки PrideDor"),
                                        Localizer.Translate("Добавление бордюрного пандуса"),
                                        MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else if (isRampAssemblyTarget)
                            {
                                MessageBox.Show("Добавить Ramp Target невозможно, так как не удалось определить координату точек. \r\n" + 
                                                Localizer.Translate("Установите Ramp Target за пределами юзабилити ссылки на линии поворота"),
                                    Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                MessageBox.Show("Добавить Ramp Start в указанную точку невозможно. \r\n" + 
                                                Localizer.Translate("Указанная точка находится за пределами юзабилити ссылки на линии поворота"),
                                    Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                        }
                        else
                        {
                            MessageBox.Show("Недостаточно созданных Ramp Points для формирования элемента. \r\n" + 
                                            Localizer.Translate("Обратитесь в службу поддержки PrideDor"), 
                                Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Формирование элемента невозможно, так как один из элементов-ссылок закреплен\r\n" + 
                                    Localizer.Translate("Обратитесь в службу поддержки PrideDor"), 
                        Localizer.Translate("Добавление бордюрного пандуса"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Applies the pending count of undo or redo steps from ApplicationSettings. For example,
        /// Undo with a count of 3 calls Undo(3), and a count of 1 uses the parameterless overload.
        /// Any mode other than Undo, including None, takes the redo branch. A count of zero or less
        /// does nothing.
        /// </summary>
        public static void UndoRedoMode(UIApplication uiapp, UndoRedoMode undoRedoMode)
        {
            int count = ApplicationSettings.UndoRedoCount;
            if (undoRedoMode == CurbRampCreator.Handlers.UndoRedoMode.Undo)
            {
                if (count > 0)
                {
                    if (count == 1)
                    {
                        CurbRampStatesController.Undo();
                    }
                    else
                    {
                        CurbRampStatesController.Undo(count);
                    }
                }
            }
            else
            {
                if (count > 0)
                {
                    if (count == 1)
                    {
                        CurbRampStatesController.Redo();
                    }
                    else
                    {
                        CurbRampStatesController.Redo(count);
                    }
                }
            }

            // The mode and count are always cleared afterwards, so a request is applied at most
            // once, even when nothing was done.
            ApplicationSettings.UndoRedoMode = CurbRampCreator.Handlers.UndoRedoMode.None;
            ApplicationSettings.UndoRedoCount = 0;
        }

        /// <summary>
        /// Builds the ramp window for the active document, parents it to the Revit main window,
        /// positions it, and passes a new view model to its Show.
        /// </summary>
        public static void ShowCurbRampForm(UIApplication uiapp)
        {
            var win = new CurbRampView(uiapp.ActiveUIDocument.Document);
            WindowHandler.SetRevitAsFather(win);
            WindowHandler.SetStartPosition(win, uiapp);
            // When the window closes, the global state is set to Exit and any pending selection is
            // cancelled, so a pick in progress does not outlive the form.
            win.ViewClosing += () =>
            {
                ApplicationSettings.GlobalType = GlobalType.Exit;
                WindowHandler.CancelSelection();
            };

            // The view model is created for the same document as the window and is separate from
            // the instance read through ApplicationSettings.CurbRampViewModel in the picking
            // paths.
            var vm = new CurbRampViewModel(uiapp.ActiveUIDocument.Document);

            win.Show(vm);
        }

    }
}
