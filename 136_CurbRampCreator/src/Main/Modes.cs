/*
 * Entry points for the curb ramp commands, driven by state kept in ApplicationSettings.
 * CurbCreatorMode picks the automatic or manual path from CurrentState. Both paths select points
 * with SelectionBL and read slope, height, offset, flare and material settings from the form's
 * view model. They then compute and place the ramp through RampPointsCalculationBL, stopping at
 * the first failed check with an error box. UndoRedoMode consumes the pending undo or redo count
 * and clears it. ShowCurbRampForm opens the form, and closing it sets the exit state and cancels
 * selection.
 */
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurbRampCreator.CurbRampCreatorView.Controls;
using CurbRampCreator.CurbRampCreatorView;
using CurbRampCreator.FailureHandling;
using CurbRampCreator.Handlers;
using CurbRampCreator.Main.Selection;
using CurbRampCreator.PressKeyNS;
using CurbRampCreator.Extensions;
using CurbRampCreator.Entities;

namespace CurbRampCreator.Main
{
    public static class Modes
    {
        /// <summary>
        /// Both two-point auto states use the automatic path, the second one without flares; any
        /// other state falls to manual picking.
        /// </summary>
        public static void CurbCreatorMode(UIApplication uiapp)
        {
            if (ApplicationSettings.CurrentState == RequestId.TwoPointsAutoMode)
            {
                RunCurbCreatorAuto(uiapp, false);
            }
            else if (ApplicationSettings.CurrentState == RequestId.TwoPointsWithoutFlaresAutoMode)
            {
                RunCurbCreatorAuto(uiapp, true);
            }
            else
            {
                RunCurbCreatorManual(uiapp);
            }
        }

        /// <summary>
        /// Each step runs only if the previous one succeeded. The order is: pick points, check the
        /// host is editable, validate the data, and initialise the top start points. Then it finds
        /// the bottom start points, checks the elevation can be set, checks that start and end
        /// elevations differ, computes the remaining points and places them. A null selection or
        /// invalid data ends here with no message; each other failure shows its own error.
        /// </summary>
        private static void RunCurbCreatorManual(UIApplication uiapp)
        {
            DataFromSelection dfs = null;

            Document doc = uiapp.ActiveUIDocument.Document;
            // Fixed offset handed to the remaining-points search; the auto path uses the same
            // value.
            double offset = 0.016;

            SelectionBL selectionBl = new SelectionBL();
            selectionBl.Init(uiapp);
            dfs = selectionBl.PickPointsManual();
            RampPoints rampData;
            // Form values are read after picking returns, so whatever the form holds at that
            // moment is used.
            bool goalPoint = ApplicationSettings.CurbRampViewModel.SpecifyRampTarget;
            double slope = ApplicationSettings.CurbRampViewModel.RunningSlope;
            double flareLateralSlope = ApplicationSettings.CurbRampViewModel.FlareLateralSlope;
            double offsetFromTarget = ApplicationSettings.CurbRampViewModel.OffsetFromTarget;
            double rampHeight = ApplicationSettings.CurbRampViewModel.RampHeight;
            bool placeRampFamily = ApplicationSettings.CurbRampViewModel.PlaceRampFamily;
            ElementId envFaceMaterialId = ApplicationSettings.CurbRampViewModel.EnvFaceMaterialId;

            if (dfs != null)
            {
                if (dfs.IsHostElementIsEditable(uiapp))
                {
                    // The second argument false selects manual validation; the auto path passes
                    // true.
                    if (dfs.IsDataValid(goalPoint, false))
                    {
                        dfs.InitData(uiapp);
                        rampData = RampPointsCalculationBL.InitializeRampPointsManual(dfs);
                        // Both top starting points must exist; a null on either side gives the
                        // initialisation error below.
                        if (rampData.LeftSide.StartingPointTop != null && rampData.RightSide.StartingPointTop != null)
                        {
                            // Fills the bottom starting points. goalPoint also decides whether the
                            // failure message names the ramp or the flare.
                            RampPointsCalculationBL.SearchingStartPointsForRamp(uiapp, rampData, goalPoint, rampHeight, offsetFromTarget, dfs);
                            if (rampData.LeftSide.StartingPointBot != null && rampData.RightSide.StartingPointBot != null)
                            {
                                if (dfs.CheckIfCanSetElevationForCurrentHostObject(uiapp, rampData))
                                {
                                    // False means the start and end points have the same
                                    // elevation; this is reported as an input error.
                                    if (RampPointsCalculationBL.CheckIfThereIsNoDifferenceBetweenStartEndElevationManual(uiapp, rampData, slope))
                                    {
                                        RampPointsCalculationBL.SearchingOtherPointsForRampManual(uiapp, rampData, slope, offset, flareLateralSlope, dfs);
                                        string errorMessage = string.Empty;
                                        // The floor-thickness warning handler is attached only
                                        // around the placement call and detached right after, so
                                        // later failure processing is not affected.
                                        uiapp.Application.FailuresProcessing += DeleteWarnings.DeleteFloorThicknessWarning;
                                        bool noErrors = RampPointsCalculationBL.AddPointsToElement(uiapp, dfs, rampData,
                                            placeRampFamily, envFaceMaterialId, out errorMessage);
                                        uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteFloorThicknessWarning;
                                        // On success the OK button is enabled and the undo/redo
                                        // state is refreshed for the new transaction.
                                        if (noErrors)
                                        {
                                            ApplicationSettings.CurbRampViewModel.IsOkEnabled = true;
                                            ApplicationSettings.CurbRampViewModel.UpdateUndoRedoStatusAfterTransaction();
                                        }
                                        else
                                        {
                                            // An empty errorMessage gets a generic not-created
                                            // text; otherwise the returned text is shown.
                                            if (string.IsNullOrEmpty(errorMessage))
                                                MessageBox.Show("Error. The " + "Curb ramp".ProcessRuText() + " is not created", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                            else
                                                MessageBox.Show(errorMessage, "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("Error. Check " + "the input data in the form. The start and end points have the same elevation".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Error. Cannot " + "set the elevation for the host object".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                // Bottom points are missing: with a target specified the message
                                // names the ramp, otherwise the flare.
                                if (goalPoint)
                                {
                                    MessageBox.Show("Error. Cannot " + "place the curb ramp, because of crossing the elements".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                else
                                {
                                    MessageBox.Show("Error. Cannot " + "place the flare, because of crossing the elements".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("Error. Cannot " + "initialize the points of the curb ramp".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    // Reached when the selected host element cannot be edited.
                    MessageBox.Show("Error. The selected " + "host element is not editable".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// A count of 1 uses the single-step call and a larger count the multi-step overload; zero
        /// or less does nothing. Any mode other than Undo, None included, takes the redo branch.
        /// </summary>
        public static void UndoRedoMode(UIApplication uiapp, UndoRedoMode undoRedoMode)
        {
            int count = ApplicationSettings.UndoRedoCount;
            if (undoRedoMode == Handlers.UndoRedoMode.Undo)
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

            // Clears the request in every case, even when nothing ran, so the same undo or redo is
            // not replayed on a later call.
            ApplicationSettings.UndoRedoMode = Handlers.UndoRedoMode.None;
            ApplicationSettings.UndoRedoCount = 0;
        }

        /// <summary>
        /// Builds the view and view model on the active document, makes Revit the owner window and
        /// positions the form. ViewClosing is hooked before Show, so the close handler is in place
        /// for the whole session.
        /// </summary>
        public static void ShowCurbRampForm(UIApplication uiapp)
        {
            CurbRampView curbRampView = new CurbRampView(uiapp.ActiveUIDocument.Document);
            WindowHandler.SetRevitAsFather(curbRampView);
            WindowHandler.SetStartPosition(curbRampView, uiapp);
            curbRampView.ViewClosing += WindowHandlerOnViewClosing;
            CurbRampViewModel curbRampViewModel = new CurbRampViewModel(uiapp.ActiveUIDocument.Document);
            curbRampView.Show(curbRampViewModel);
        }

        /// <summary>
        /// Setting GlobalType to Exit and cancelling selection lets a pick that is still running
        /// when the form closes end.
        /// </summary>
        private static void WindowHandlerOnViewClosing()
        {
            ApplicationSettings.GlobalType = GlobalType.Exit;
            WindowHandler.CancelSelection();
        }

        /// <summary>
        /// Same chain of checks and messages as the manual path. Here points come from
        /// SelectionAuto, validation runs in auto mode, and withoutFlares is passed to the
        /// remaining-points search.
        /// </summary>
        private static void RunCurbCreatorAuto(UIApplication uiapp, bool withoutFlares)
        {
            DataFromSelection dfs = null;

            double offset = 0.016;

            RampPoints rampData;
            SelectionBL selectionBl = new SelectionBL();
            selectionBl.Init(uiapp);
            dfs = selectionBl.SelectionAuto();
            bool goalPoint = ApplicationSettings.CurbRampViewModel.SpecifyRampTarget;
            double slope = ApplicationSettings.CurbRampViewModel.RunningSlope;
            double flareLateralSlope = ApplicationSettings.CurbRampViewModel.FlareLateralSlope;
            double offsetFromTarget = ApplicationSettings.CurbRampViewModel.OffsetFromTarget;
            double rampHeight = ApplicationSettings.CurbRampViewModel.RampHeight;
            bool placeRampFamily = ApplicationSettings.CurbRampViewModel.PlaceRampFamily;
            ElementId envFaceMaterialId = ApplicationSettings.CurbRampViewModel.EnvFaceMaterialId;

            if (dfs != null)
            {
                if (dfs.IsHostElementIsEditable(uiapp))
                {
                    // The second argument true selects auto validation.
                    if (dfs.IsDataValid(goalPoint, true))
                    {
                        dfs.InitData(uiapp);
                        rampData = RampPointsCalculationBL.InitializeRampPoints(dfs, false);
                        if (rampData.LeftSide.StartingPointTop != null && rampData.RightSide.StartingPointTop != null)
                        {
                            RampPointsCalculationBL.SearchingStartPointsForRamp(uiapp, rampData, goalPoint, rampHeight, offsetFromTarget, dfs);
                            if (rampData.LeftSide.StartingPointBot != null && rampData.RightSide.StartingPointBot != null)
                            {
                                if (dfs.CheckIfCanSetElevationForCurrentHostObject(uiapp, rampData))
                                {
                                    // Auto-mode elevation check; the message below names the Curb
                                    // reveal first point and the opposite Curb start point as the
                                    // pair with equal elevation.
                                    if (RampPointsCalculationBL.CheckIfThereIsNoDifferenceBetweenStartEndElevation(uiapp, rampData, slope))
                                    {
                                        RampPointsCalculationBL.SearchingOtherPointsForRamp(uiapp, rampData, slope, withoutFlares, offset, flareLateralSlope, dfs);
                                        string errorMessage = string.Empty;
                                        // Attached for the placement call only, as in the manual
                                        // path.
                                        uiapp.Application.FailuresProcessing += DeleteWarnings.DeleteFloorThicknessWarning;
                                        bool noErrors = RampPointsCalculationBL.AddPointsToElement(uiapp, dfs, rampData,
                                            placeRampFamily, envFaceMaterialId, out errorMessage);
                                        uiapp.Application.FailuresProcessing -= DeleteWarnings.DeleteFloorThicknessWarning;
                                        if (noErrors)
                                        {
                                            ApplicationSettings.CurbRampViewModel.IsOkEnabled = true;
                                            ApplicationSettings.CurbRampViewModel.UpdateUndoRedoStatusAfterTransaction();
                                        }
                                        else
                                        {
                                            if (string.IsNullOrEmpty(errorMessage))
                                                MessageBox.Show("Error. The " + "Curb ramp".ProcessRuText() + " is not created.", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                            else
                                                MessageBox.Show(errorMessage, "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                        }
                                    }
                                    else
                                    {
                                        MessageBox.Show("Error. Check " + "the selected elements and the input data in the form. The " + @"""First"" point in ""Curb reveal"" and the start point of the opposite ""Curb"" point have the same elevation".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                    }
                                }
                                else
                                {
                                    MessageBox.Show("Error. Cannot " + "set the elevation for the host object".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                            else
                            {
                                // Same ramp-or-flare choice of message as in the manual path.
                                if (goalPoint)
                                {
                                    MessageBox.Show("Error. Cannot " + "place the curb ramp, because of crossing the elements".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                                else
                                {
                                    MessageBox.Show("Error. Cannot " + "place the flare, because of crossing the elements".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                                }
                            }
                        }
                        else
                        {
                            MessageBox.Show("Error. Cannot " + "initialize the points of the curb ramp".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Error. The selected " + "host element is not editable".ProcessRuText() + ".", "Error".ProcessRuText(), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

    }
}
