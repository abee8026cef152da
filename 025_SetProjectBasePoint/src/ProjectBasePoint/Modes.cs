/*
 * Drives a Revit workflow that places the project base point, as a set of static steps that share
 * one modeless form and the static ApplicationSettings state. Steps pass control on by handing a
 * RequestId to ApplicationFacade.MakeRequestWithoutForm, often after storing it in
 * ApplicationSettings.CurrentState. Some steps first post a native Revit command, so the next step
 * runs after that command has finished. The placement modes first find a target point, from a web
 * coordinate conversion, picked points, a point cloud or a linked model. They then move the base
 * point under every project location inside one transaction group, realign levels, set the
 * coordinate system and write back latitude and longitude before closing the form.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Newtonsoft.Json;
using SetProjectBasePoint.Handlers;
using SetProjectBasePoint.MultiLang;
using SetProjectBasePoint.PressKeyNS;
using SetProjectBasePoint.SelectionFilters;
using SetProjectBasePoint.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Forms.Integration;

namespace SetProjectBasePoint.ProjectBasePoint
{
    /// <summary>
    /// A static holder: the only state kept here is the userForm field, and everything else lives
    /// in ApplicationSettings. Opening the form again replaces the single stored reference.
    /// </summary>
    public static class Modes
    {
        /// <summary>
        /// The form opened by ProjectBasePointForm. It stays referenced after CloseForm closes it,
        /// and the next call to ProjectBasePointForm replaces it.
        /// </summary>
        private static UserForm userForm;
        /// <summary>
        /// AcquireCoordinatesMode, PickAcquireMultipleMode and the reference point modes use this
        /// property without a null check, so ProjectBasePointForm must have run before them.
        /// </summary>
        public static UserForm UserForm
        {
            get => userForm;
            set => userForm = value;
        }

        /// <summary>
        /// Entry step. It deactivates and resets the HookCBT hook that SetLocationCommand and
        /// AcquirePostableMultipleCommand activate before they post commands. It then opens the
        /// form only when ApplicationSettings.CloseWithOK is true.
        /// </summary>
        public static void SetProjectBasePoint(UIApplication uiapp)
        {
            HookCBT.DeactivateHook();
            HookCBT.Reset();

            // A false CloseWithOK ends the step with no form and no request, so the request chain
            // stops here.
            bool existingResult = ApplicationSettings.CloseWithOK;

            if (existingResult == false)
            {
                return;
            }

            ProjectBasePointForm(uiapp);
        }

        /// <summary>
        /// Creates the form and an ElevationViewModel over the active document, then shows the
        /// form. It then raises the StateBeforeCmd request, so the next step starts while the form
        /// stays open.
        /// </summary>
        public static void ProjectBasePointForm(UIApplication uiapp)
        {
            // The new form replaces any earlier reference in the shared field, and CloseForm and
            // every later step work on this instance.
            userForm = new UserForm(uiapp);

            WPF.ElevationViewModel viewModel = new WPF.ElevationViewModel(userForm, uiapp.ActiveUIDocument.Document);

            userForm.Show(viewModel);

            WindowHandler.GetActiveWin32Window();

            // Parenting the form to the Revit window and setting its start position are best
            // effort. Any exception is swallowed, and the form stays open wherever it was first
            // shown.
            try
            {
                WindowHandler.SetRevitAsFather(userForm, uiapp);
                WindowHandler.SetStartPosition(userForm, uiapp);
            }
            catch (Exception) { }

            // WaitMode compares CurrentState with StateBeforeCmd, so the stored value matters as
            // well as the request id passed alongside it.
            ApplicationSettings.CurrentState = RequestId.StateBeforeCmd;
            ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
        }

        /// <summary>
        /// Posts the command named by CmdProjectBasePointLocations.Command and records the base
        /// point's shared coordinates in BeforeCmdPoint. ConvertCoordsysMode later converts that
        /// recorded point.
        /// </summary>
        public static void SetLocationCommand(UIApplication uiapp)
        {
            // LookupPostableCommandId gives null when no postable id matches. The step then ends
            // without a request and leaves the form as it is.
            RevitCommandId commandClass = RevitCommandId.LookupPostableCommandId(CmdProjectBasePointLocations.Command);
            var existingResult = commandClass != null;

            if (existingResult == false)
            {
                return;
            }

            // The hook is activated with false here and with true in
            // AcquirePostableMultipleCommand. SetProjectBasePoint and PickAcquireMultipleMode
            // deactivate it again.
            HookCBT.Activate(uiapp, false);

            // Revit runs a posted command only after the current API context returns. The line
            // below therefore still reads the base point as it was before the command.
            uiapp.PostCommand(commandClass);

            ApplicationSettings.BeforeCmdPoint = MainBL.GetPBPSharedCoords(uiapp.ActiveUIDocument.Document);

            // StateAfterCmd is both stored and requested, so later steps that re-raise
            // CurrentState continue from the after-command state.
            ApplicationSettings.CurrentState = RequestId.StateAfterCmd;

            ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
        }

        /// <summary>
        /// Posts the host's Acquire Coordinates command; PickAcquireMultipleMode runs once its
        /// dialog has closed.
        /// </summary>
        public static void AcquirePostableMultipleCommand(UIApplication uiapp)
        {
            // Uses the same lookup-and-return guard as SetLocationCommand, applied here to the
            // built-in Acquire Coordinates command.
            RevitCommandId commandClass = RevitCommandId.LookupPostableCommandId(PostableCommand.AcquireCoordinates);
            if (commandClass == null)
            {
                return;
            }

            // The true argument is the one difference from SetLocationCommand's hook call; its
            // effect is decided inside HookCBT.
            HookCBT.Activate(uiapp, true);

            uiapp.PostCommand(commandClass);

            // The request id is raised directly and not stored in CurrentState. CurrentState keeps
            // the caller's value, which PickAcquireMultipleMode later compares with
            // PickAcquireMultipleMode.
            ApplicationFacade.MakeRequestWithoutForm(RequestId.AcquireMultipleCSFromLink);
        }

        /// <summary>
        /// Keeps Revit in a pick prompt that takes ObjectType.Nothing and an empty prompt string. A
        /// normal return from PickObject just loops again. Each exception, such as the cancellation
        /// Revit raises when the user presses Escape, triggers a check of the shared state. The
        /// method re-raises CurrentState and returns once that state says to stop waiting.
        /// </summary>
        public static void WaitMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            while (true)
            {
                try
                {
                    uidoc.Selection.PickObject(ObjectType.Nothing, "");
                }
                catch (Exception)
                {
                    // For example, CurrentState StateBeforeCmd with a GlobalType other than
                    // Elevation keeps waiting. CurrentState StateAfterCmd, or GlobalType Elevation
                    // with any state, raises CurrentState and leaves the loop.
                    if (ApplicationSettings.CurrentState != RequestId.StateBeforeCmd || ApplicationSettings.GlobalType == GlobalType.Elevation)
                    {
                        ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Places the base point from ApplicationSettings.EnvPointCloud, but only when the cloud
        /// has no X or Y rotation. A rotated cloud gets a message and a fall back to the RevitAPI
        /// request. With no cloud set, the method returns without any request.
        /// </summary>
        public static void AcquireFromPointCloudMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            // Stays null unless KeepInternalOriginAligned runs; ShowWrongElementsMessage receives
            // it in either case.
            MovingElement[] changedAnnotations = null;

            if (ApplicationSettings.EnvPointCloud == null)
            {
                return;
            }

            // The comparison with zero is exact, so any non-zero X or Y angle, however small, goes
            // to the else branch. For example, X 0 and Y 0.001 gives false.
            var existingResult = ApplicationSettings.EnvPointCloud.RotationAngleXRadians == 0
                && ApplicationSettings.EnvPointCloud.RotationAngleYRadians == 0;

            if (existingResult == true)
            {
                // Every transaction below, including the location switches, runs inside this
                // group. Assimilate merges them into one undo entry. Disposing a group that is
                // still started, as after an exception, makes Revit roll it back.
                TransactionGroup tg = new TransactionGroup(doc);

                try
                {
                    // The group name is built from localized resource strings.
                    tg.Start(MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(10542)) + ResourceStore.GetStringConstant(12025) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(12028)));

                    ProjectLocationSet projectLocationSet = doc.ProjectLocations;
                    int projectLocationsCount = projectLocationSet.Size;

                    // Cast over the location set is lazy; the two Where calls below enumerate it.
                    var projectLocations = projectLocationSet.Cast<ProjectLocation>();
                    var initialProjectLocationId = doc.ActiveProjectLocation.Id;

                    // Puts the active location first, so the first loop pass works on it without
                    // switching; the other locations follow in set order. For example, a set {A,
                    // B, C} with B active gives [B, A, C].
                    List<ProjectLocation> projectLocationsList = new List<ProjectLocation>()
                    {
                        projectLocations.Where(x => x.Id.Equals(initialProjectLocationId)).FirstOrDefault()
                    };

                    projectLocationsList.AddRange(projectLocations.Where(x => !(x.Id.Equals(initialProjectLocationId))));

                    // initialPBP is the survey point read under the first, active location and
                    // serves as the baseline for the whole loop. descPBP is the reading for the
                    // location currently being processed.
                    BasePointLocation initialPBP = null;
                    BasePointLocation descPBP = null;

                    // Acts as a first-pass flag: it is false only before the first iteration.
                    bool metricSystemNeeded = false;
                    double initialHeight = 0;

                    XYZ differenceXYZ = XYZ.Zero;

                    // Becomes false when any location's survey elevation differs from the first
                    // one by more than 1E-5. Level alignment after the loop is then replaced by a
                    // message.
                    bool isMeter = true;

                    // By default the height comes from ApplicationSettings.PntHeight, and the
                    // elevation is applied.
                    bool needElevation = true;
                    double pointHeight = ApplicationSettings.PntHeight;

                    // In any state other than AcquireFromPointCloud, the point cloud origin's Z
                    // replaces PntHeight and the elevation is not applied.
                    if (ApplicationSettings.CurrentState != RequestId.AcquireFromPointCloud)
                    {
                        pointHeight = ApplicationSettings.EnvPointCloud.PointCloudOrigin.Z;
                        needElevation = false;
                    }

                    // Height offset passed to SetProjectBasePoint, using the stored PbpPhysic
                    // without re-reading it. For example, pointHeight 12.0 and PbpPhysic.Elevation
                    // 2.5 give 9.5.
                    double sltElevation = pointHeight - ApplicationSettings.PbpPhysic.Elevation;

                    foreach (ProjectLocation desc in projectLocationsList)
                    {
                        // On the first pass the active location is already current, so nothing is
                        // switched, the baseline is read and differenceXYZ stays zero.
                        if (metricSystemNeeded == false)
                        {
                            metricSystemNeeded = true;
                            initialPBP = MainBL.GetSurveyPhysicalFromProject(doc);
                            descPBP = initialPBP;
                            initialHeight = descPBP.Elevation;
                        }
                        else
                        {
                            // On later passes, desc becomes the active location in a short
                            // committed transaction, so the survey point below is read as seen
                            // from that location.
                            Transaction t = new Transaction(doc);
                            try
                            {
                                t.Start("Переключение на описание");
                                doc.ActiveProjectLocation = desc;
                                t.Commit();
                            }
                            finally
                            {
                                t?.Dispose();
                            }

                            descPBP = MainBL.GetSurveyPhysicalFromProject(doc);

                            // The offset between the baseline survey point and this location's
                            // survey point is passed to SetProjectBasePoint for this location.
                            differenceXYZ = MainBL.CalculateDifferenceBetweenSurveys(initialPBP, descPBP);

                            // For example, a baseline of 10.0 against 10.00001 differs by 1E-5,
                            // which is not greater than 1E-5, so isMeter stays true. A value of
                            // 10.001 clears it.
                            if (Math.Abs(descPBP.Elevation - initialHeight) > 1E-5)
                            {
                                isMeter = false;
                            }
                        }

                        // Re-read on every pass, because the active location can change between
                        // passes.
                        ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                        // This overload takes the point cloud, the height offset and
                        // needElevation; the other modes call other overloads.
                        SetProjectBasePointBL.SetProjectBasePoint(ApplicationSettings.PbpShared, ApplicationSettings.EnvPointCloud, doc, sltElevation, needElevation, differenceXYZ);
                    }

                    // The loop leaves the last location active. With more than one location, the
                    // original one is therefore restored by the id saved before the loop, and a
                    // message is shown.
                    if (projectLocationsCount > 1)
                    {
                        // Looks the location up again by the saved id, not by a reference taken
                        // from the enumerated set.
                        var initProjLocPoint = doc.GetElement(initialProjectLocationId) as ProjectLocation;

                        Transaction t = new Transaction(doc);
                        try
                        {
                            t.Start("Возврат на активную");
                            doc.ActiveProjectLocation = initProjLocPoint;
                            t.Commit();
                        }
                        finally
                        {
                            t?.Dispose();
                        }

                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP020"), MultiLangController.GetStringValueByVariableName("SBPed1"));

                    }
                    else
                    {
                        // With a single location, descPBP is still the baseline read before the
                        // move, and ReturnSurveyPointBack receives it. Any exception from that
                        // call is ignored, and the flow goes on.
                        try
                        {
                            MainBL.ReturnSurveyPointBack(doc, descPBP);
                        }
                        catch(Exception)
                        {

                        }
                        
                    }

                    // Origin and level alignment runs when IsKeepOrigin is set or the selected
                    // level's Id differs from a fixed id. Each mode compares with its own id.
                    if (ApplicationSettings.IsKeepOrigin == true || !string.Equals(ApplicationSettings.SelectedLevel.Id, "SBPP001"))
                    {
                        if (isMeter == true)
                        {
                            // Physical and shared survey positions are read after the moves, so
                            // the alignment works on the moved state.
                            BasePointLocation physical = MainBL.GetSurveyPhysicalFromProject(doc);
                            BasePointLocation shared = MainBL.GetSurveySharedCoords(doc);

                            if (ApplicationSettings.IsKeepOrigin == true)
                            {
                                // Only this call fills changedAnnotations;
                                // ShowWrongElementsMessage reports the result near the end.
                                changedAnnotations = MainBL.KeepInternalOriginAligned(doc, physical, shared);
                            }

                            MainBL.AlignSeaLevelWithSurveyPoint(doc, ApplicationSettings.SelectedLevel);
                        }
                        else
                        {
                            // When elevations differ across locations, no alignment is done and
                            // the user only sees the message.
                            TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP020"), MultiLangController.GetStringValueByVariableName("SBPed2"));
                        }
                    }

                    // A failure to set the coordinate system is ignored, so the latitude and
                    // longitude update below still runs.
                    try
                    {
                        MainBL.SetCSSystemToRevitProject(doc, ApplicationSettings.SelectedCoords.code);
                    }
                    catch (Exception)
                    {
                    }

                    // Re-read after all moves, since the value stored earlier in PbpShared is the
                    // position before the last move.
                    ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                    // Converts the new shared base point into the selected system's units and
                    // passes it, with the system code, to ConvertBackToWGS.
                    // SetRightLatAndLongIfExists then writes the returned latitude and longitude
                    // to the document.
                    var beforeConvert = MainBL.GetPointInCSUnits(doc, ApplicationSettings.SelectedCoords.unit, ApplicationSettings.PbpShared);
                    var latAndLongTuple = WebBL.ConvertBackToWGS(ApplicationSettings.SelectedCoords.code, beforeConvert);

                    MainBL.SetRightLatAndLongIfExists(doc, latAndLongTuple);

                    MovingBL.ShowWrongElementsMessage(doc, changedAnnotations);

                    // Elevation is the GlobalType value that makes WaitMode stop waiting.
                    ApplicationSettings.GlobalType = GlobalType.Elevation;

                    // The form closes before Assimilate, while the group is still open.
                    CloseForm();

                    tg.Assimilate();
                }
                finally
                {
                    tg?.Dispose();
                }
            }
            else
            {
                // A rotated cloud: the document is not changed, and the state moves to RevitAPI,
                // which is raised as the next request.
                TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP020"), MultiLangController.GetStringValueByVariableName("SBPe14"));
                ApplicationSettings.CurrentState = RequestId.RevitAPI;
                ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
            }
        }

        /// <summary>
        /// Recomputes the base point after the posted location command. The point that
        /// SetLocationCommand stored in BeforeCmdPoint is converted to WGS, then into the selected
        /// coordinate system, and the result is applied under every project location. A failed
        /// server result returns to StateBeforeCmd with the form still open, and a zero latitude or
        /// longitude closes the form.
        /// </summary>
        public static void ConvertCoordsysMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            MovingElement[] changedAnnotations = null;

            // Group handling is as in AcquireFromPointCloudMode; every branch, including the
            // failure branches, reaches Assimilate.
            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(11460)) + ResourceStore.GetStringConstant(11513) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(11516)));

                // Needs BeforeCmdPoint to have been set by SetLocationCommand. The point is put
                // into the selected system's units before the WGS conversion.
                var beforeCmdPoint = MainBL.GetPointInCSUnits(doc, ApplicationSettings.SelectedCoords.unit, ApplicationSettings.BeforeCmdPoint);
                var resultFromServer = WebBL.ConvertBackToWGS(ApplicationSettings.SelectedCoords.code, beforeCmdPoint);

                // IsCorrectDataFromServer is checked first; only then is the result cast to
                // ResPoint.
                if (WebBL.IsCorrectDataFromServer(resultFromServer) == true)
                {
                    ResPoint resPoint = resultFromServer as ResPoint;
                    // Turns the server point into a latitude and longitude pair for this document.
                    var latAndLongTupleToWgs = MainBL.GetRightLatAndLong(doc, resPoint);

                    // Both values must be non-zero. A pair such as (55.7, 0) counts as no result,
                    // and the form closes without changes.
                    if (latAndLongTupleToWgs.Item1 != 0 && latAndLongTupleToWgs.Item2 != 0)
                    {
                        // The WGS pair is converted into the selected coordinate system. This
                        // converted point, not BeforeCmdPoint, is what gets placed.
                        var convertedResult = WebBL.WorkWithCoords(ApplicationSettings.SelectedCoords, latAndLongTupleToWgs);
                        if (WebBL.IsCorrectDataFromServer(convertedResult) == true)
                        {
                            ResPoint convertedPoint = convertedResult as ResPoint;

                            ProjectLocationSet projectLocationSet = doc.ProjectLocations;
                            int projectLocationsCount = projectLocationSet.Size;

                            bool metricSystemNeeded = false;
                            double initialHeight = 0;

                            XYZ differenceXYZ = XYZ.Zero;

                            var projectLocations = projectLocationSet.Cast<ProjectLocation>();
                            var initialProjectLocationId = doc.ActiveProjectLocation.Id;

                            List<ProjectLocation> projectLocationsList = new List<ProjectLocation>()
                            {
                                projectLocations.Where(x => x.Id.Equals(initialProjectLocationId)).FirstOrDefault()
                            };

                            projectLocationsList.AddRange(projectLocations.Where(x => !(x.Id.Equals(initialProjectLocationId))));

                            BasePointLocation initialPBP = null;
                            BasePointLocation descPBP = null;

                            bool isMeter = true;

                            // Unlike the point cloud mode, the height here always comes from
                            // PntHeight.
                            double sltElevation = ApplicationSettings.PntHeight - ApplicationSettings.PbpPhysic.Elevation;

                            foreach (ProjectLocation desc in projectLocationsList)
                            {
                                if (metricSystemNeeded == false)
                                {
                                    metricSystemNeeded = true;
                                    initialPBP = MainBL.GetSurveyPhysicalFromProject(doc);
                                    descPBP = initialPBP;
                                    initialHeight = descPBP.Elevation;
                                }
                                else
                                {
                                    Transaction t = new Transaction(doc);
                                    try
                                    {
                                        t.Start("Переключение на описание");
                                        doc.ActiveProjectLocation = desc;
                                        t.Commit();
                                    }
                                    finally
                                    {
                                        t?.Dispose();
                                    }

                                    descPBP = MainBL.GetSurveyPhysicalFromProject(doc);

                                    differenceXYZ = MainBL.CalculateDifferenceBetweenSurveys(initialPBP, descPBP);

                                    if (Math.Abs(descPBP.Elevation - initialHeight) > 1E-5)
                                    {
                                        isMeter = false;
                                    }
                                }

                                ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                                // This overload takes the converted point and the selected
                                // coordinate system, together with the per-location offset and
                                // height offset.
                                SetProjectBasePointBL.SetProjectBasePoint(ApplicationSettings.PbpShared, convertedPoint, ApplicationSettings.SelectedCoords, doc, differenceXYZ, sltElevation);
                            }

                            if (projectLocationsCount > 1)
                            {
                                var initProjLocPoint = doc.GetElement(initialProjectLocationId) as ProjectLocation;

                                Transaction t = new Transaction(doc);
                                try
                                {
                                    t.Start("Возврат на активную");
                                    doc.ActiveProjectLocation = initProjLocPoint;
                                    t.Commit();
                                }
                                finally
                                {
                                    t?.Dispose();
                                }

                                TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP020"), MultiLangController.GetStringValueByVariableName("SBPed1"));
                            }
                            else
                            {
                                try
                                {
                                    MainBL.ReturnSurveyPointBack(doc, descPBP);
                                }
                                catch (Exception)
                                {

                                }

                            }

                            if (ApplicationSettings.IsKeepOrigin == true || !string.Equals(ApplicationSettings.SelectedLevel.Id, "SBPP001"))
                            {
                                if (isMeter == true)
                                {
                                    BasePointLocation physical = MainBL.GetSurveyPhysicalFromProject(doc);
                                    BasePointLocation shared = MainBL.GetSurveySharedCoords(doc);

                                    if (ApplicationSettings.IsKeepOrigin == true)
                                    {
                                        changedAnnotations = MainBL.KeepInternalOriginAligned(doc, physical, shared);
                                    }

                                    MainBL.AlignSeaLevelWithSurveyPoint(doc, ApplicationSettings.SelectedLevel);
                                }
                                else
                                {
                                    TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP020"), MultiLangController.GetStringValueByVariableName("SBPed2"));
                                }
                            }

                            try
                            {
                                MainBL.SetCSSystemToRevitProject(doc, ApplicationSettings.SelectedCoords.code);
                            }
                            catch (Exception)
                            {
                            }

                            ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                            var beforeConvert = MainBL.GetPointInCSUnits(doc, ApplicationSettings.SelectedCoords.unit, ApplicationSettings.PbpShared);
                            var latAndLongTuple = WebBL.ConvertBackToWGS(ApplicationSettings.SelectedCoords.code, beforeConvert);

                            MainBL.SetRightLatAndLongIfExists(doc, latAndLongTuple);

                            MovingBL.ShowWrongElementsMessage(doc, changedAnnotations);

                            ApplicationSettings.GlobalType = GlobalType.Elevation;

                            CloseForm();
                        }
                        else
                        {
                            // The second conversion failed: control returns to StateBeforeCmd with
                            // the form open, and the group is assimilated with nothing moved.
                            ApplicationSettings.CurrentState = RequestId.StateBeforeCmd;
                            ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                        }
                    }
                    else
                    {
                        // The zero-coordinate case ends the workflow: GlobalType is set to
                        // Elevation and the form is closed.
                        ApplicationSettings.GlobalType = GlobalType.Elevation;
                        CloseForm();
                    }
                }
                else
                {
                    // The first conversion failed, so control also returns to StateBeforeCmd.
                    ApplicationSettings.CurrentState = RequestId.StateBeforeCmd;
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                }

                tg.Assimilate();
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Places the base point at the point the user picked. WorkWithCoords converts PickedPnt
        /// into the selected coordinate system, and the result is then applied per location with
        /// the same loop and post-processing as the other modes. An invalid server answer keeps the
        /// form open and returns to StateBeforeCmd.
        /// </summary>
        public static void MainMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            MovingElement[] changedAnnotations = null;

            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(8915)) + ResourceStore.GetStringConstant(8911) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(8946)));

                // The result is a plain object; it is treated as a ResPoint only after
                // IsCorrectDataFromServer accepts it.
                object reCrsResult = WebBL.WorkWithCoords(ApplicationSettings.SelectedCoords, ApplicationSettings.PickedPnt);

                if (WebBL.IsCorrectDataFromServer(reCrsResult) == true)
                {
                    ResPoint resPoint = reCrsResult as ResPoint;

                    ProjectLocationSet projectLocationSet = doc.ProjectLocations;
                    int projectLocationsCount = projectLocationSet.Size;

                    bool metricSystemNeeded = false;
                    double initialHeight = 0;

                    XYZ differenceXYZ = XYZ.Zero;

                    var projectLocations = projectLocationSet.Cast<ProjectLocation>();
                    var initialProjectLocationId = doc.ActiveProjectLocation.Id;

                    List<ProjectLocation> projectLocationsList = new List<ProjectLocation>()
                    {
                        projectLocations.Where(x => x.Id.Equals(initialProjectLocationId)).FirstOrDefault()
                    };

                    projectLocationsList.AddRange(projectLocations.Where(x => !(x.Id.Equals(initialProjectLocationId))));

                    BasePointLocation initialPBP = null;
                    BasePointLocation descPBP = null;

                    bool isMeter = true;

                    // Height offset from the stored PntHeight and the physical base point
                    // elevation, with the same arithmetic as in AcquireFromPointCloudMode.
                    double sltElevation = ApplicationSettings.PntHeight - ApplicationSettings.PbpPhysic.Elevation;

                    foreach (ProjectLocation desc in projectLocationsList)
                    {
                        if (metricSystemNeeded == false)
                        {
                            metricSystemNeeded = true;
                            initialPBP = MainBL.GetSurveyPhysicalFromProject(doc);
                            descPBP = initialPBP;
                            initialHeight = descPBP.Elevation;
                        }
                        else
                        {
                            Transaction t = new Transaction(doc);
                            try
                            {
                                t.Start("Переключение на описание");
                                doc.ActiveProjectLocation = desc;
                                t.Commit();
                            }
                            finally
                            {
                                t?.Dispose();
                            }
                            
                            descPBP = MainBL.GetSurveyPhysicalFromProject(doc);

                            differenceXYZ = MainBL.CalculateDifferenceBetweenSurveys(initialPBP, descPBP);

                            if (Math.Abs(descPBP.Elevation - initialHeight) > 1E-5)
                            {
                                isMeter = false;
                            }
                        }

                        ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                        // Uses the same ResPoint overload as ConvertCoordsysMode, here with the
                        // point converted from PickedPnt.
                        SetProjectBasePointBL.SetProjectBasePoint(ApplicationSettings.PbpShared, resPoint, ApplicationSettings.SelectedCoords, doc, differenceXYZ, sltElevation);
                    }

                    if (projectLocationsCount > 1)
                    {
                        var initProjLocPoint = doc.GetElement(initialProjectLocationId) as ProjectLocation;

                        Transaction t = new Transaction(doc);
                        try
                        {
                            t.Start("Возврат на активную");
                            doc.ActiveProjectLocation = initProjLocPoint;
                            t.Commit();
                        }
                        finally
                        {
                            t?.Dispose();
                        }

                        // After the original location is restored, this mode shows its own message
                        // keys.
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP010"), MultiLangController.GetStringValueByVariableName("SBPd4"));
                    }
                    else
                    {
                        try
                        {
                            MainBL.ReturnSurveyPointBack(doc, descPBP);
                        }
                        catch(Exception)
                        {

                        }
                        
                    }

                    // Uses the same alignment rule as the other modes, compared with this mode's
                    // own level id.
                    if (ApplicationSettings.IsKeepOrigin == true || !string.Equals(ApplicationSettings.SelectedLevel.Id, "SBPP000"))
                    {
                        if (isMeter == true)
                        {
                            BasePointLocation physical = MainBL.GetSurveyPhysicalFromProject(doc);
                            BasePointLocation shared = MainBL.GetSurveySharedCoords(doc);

                            if (ApplicationSettings.IsKeepOrigin == true)
                            {
                                changedAnnotations = MainBL.KeepInternalOriginAligned(doc, physical, shared);
                            }

                            MainBL.AlignSeaLevelWithSurveyPoint(doc, ApplicationSettings.SelectedLevel);
                        }
                        else
                        {
                            TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP010"), MultiLangController.GetStringValueByVariableName("SBPed1"));
                        }
                    }

                    try
                    {
                        MainBL.SetCSSystemToRevitProject(doc, ApplicationSettings.SelectedCoords.code);
                    }
                    catch (Exception)
                    {
                    }

                    ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);
                    var beforeConvert = MainBL.GetPointInCSUnits(doc, ApplicationSettings.SelectedCoords.unit, ApplicationSettings.PbpShared);
                    var latAndLongTuple = WebBL.ConvertBackToWGS(ApplicationSettings.SelectedCoords.code, beforeConvert);

                    MainBL.SetRightLatAndLongIfExists(doc, latAndLongTuple);

                    MovingBL.ShowWrongElementsMessage(doc, changedAnnotations);

                    ApplicationSettings.GlobalType = GlobalType.Elevation;

                    CloseForm();
                }
                else
                {
                    ApplicationSettings.CurrentState = RequestId.StateBeforeCmd;
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                }

                tg.Assimilate();
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Re-applies the stored height PntHeight to the base point under each location, with no
        /// server call and no point conversion. Locations whose shared base point elevation already
        /// equals PntHeight are skipped. The post-processing matches MainMode.
        /// </summary>
        public static void RepairMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            MovingElement[] changedAnnotations = null;

            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(8693)) + ResourceStore.GetStringConstant(8582) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(8581)));

                ProjectLocationSet projectLocationSet = doc.ProjectLocations;
                int projectLocationsCount = projectLocationSet.Size;

                bool metricSystemNeeded = false;
                double initialHeight = 0;

                XYZ differenceXYZ = XYZ.Zero;

                var projectLocations = projectLocationSet.Cast<ProjectLocation>();
                var initialProjectLocationId = doc.ActiveProjectLocation.Id;

                List<ProjectLocation> projectLocationsList = new List<ProjectLocation>()
                {
                    projectLocations.Where(x => x.Id.Equals(initialProjectLocationId)).FirstOrDefault()
                };

                projectLocationsList.AddRange(projectLocations.Where(x => !(x.Id.Equals(initialProjectLocationId))));

                BasePointLocation initialPBP = null;
                BasePointLocation descPBP = null;

                bool isMeter = true;

                double sltElevation = ApplicationSettings.PntHeight - ApplicationSettings.PbpPhysic.Elevation;

                foreach (ProjectLocation desc in projectLocationsList)
                {

                    if (metricSystemNeeded == false)
                    {
                        metricSystemNeeded = true;
                        initialPBP = MainBL.GetSurveyPhysicalFromProject(doc);
                        descPBP = initialPBP;
                        initialHeight = descPBP.Elevation;
                    }
                    else
                    {
                        Transaction t = new Transaction(doc);
                        try
                        {
                            t.Start("Переключение на описание");
                            doc.ActiveProjectLocation = desc;
                            t.Commit();
                        }
                        finally
                        {
                            t?.Dispose();
                        }
                        
                        descPBP = MainBL.GetSurveyPhysicalFromProject(doc);

                        differenceXYZ = MainBL.CalculateDifferenceBetweenSurveys(initialPBP, descPBP);

                        if (Math.Abs(descPBP.Elevation - initialHeight) > 1E-5)
                        {
                            isMeter = false;
                        }
                    }

                    ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                    // The double comparison is exact, so only an exactly equal elevation skips the
                    // call. For example, 5.0 against 5.0 skips it, while 5.0000001 against 5.0
                    // does not.
                    if (ApplicationSettings.PbpShared.Elevation != ApplicationSettings.PntHeight)
                    {
                        // This overload has no target point and receives only the shared point,
                        // the offset and the height offset.
                        SetProjectBasePointBL.SetProjectBasePoint(ApplicationSettings.PbpShared, doc, differenceXYZ, sltElevation);
                    }
                }

                if (projectLocationsCount > 1)
                {
                    var initProjLocPoint = doc.GetElement(initialProjectLocationId) as ProjectLocation;

                    Transaction t = new Transaction(doc);
                    try
                    {
                        t.Start("Возврат на активную");
                        doc.ActiveProjectLocation = initProjLocPoint;
                        t.Commit();
                    }
                    finally
                    {
                        t?.Dispose();
                    }
                    TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP005"), MultiLangController.GetStringValueByVariableName("SBPd3"));
                }
                else
                {
                    try
                    {
                        MainBL.ReturnSurveyPointBack(doc, descPBP);
                    }
                    catch (Exception)
                    {

                    }

                }

                if (ApplicationSettings.IsKeepOrigin == true || !string.Equals(ApplicationSettings.SelectedLevel.Id, "SBPP002"))
                {
                    if (isMeter == true)
                    {
                        BasePointLocation physical = MainBL.GetSurveyPhysicalFromProject(doc);
                        BasePointLocation shared = MainBL.GetSurveySharedCoords(doc);

                        if (ApplicationSettings.IsKeepOrigin == true)
                        {
                            changedAnnotations = MainBL.KeepInternalOriginAligned(doc, physical, shared);
                        }

                        MainBL.AlignSeaLevelWithSurveyPoint(doc, ApplicationSettings.SelectedLevel);
                    }
                    else
                    {
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP005"), MultiLangController.GetStringValueByVariableName("SBPed1"));
                    }
                }

                try
                {
                    MainBL.SetCSSystemToRevitProject(doc, ApplicationSettings.SelectedCoords.code);
                }
                catch (Exception)
                {
                }

                ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);
                var beforeConvert = MainBL.GetPointInCSUnits(doc, ApplicationSettings.SelectedCoords.unit, ApplicationSettings.PbpShared);
                var latAndLongTuple = WebBL.ConvertBackToWGS(ApplicationSettings.SelectedCoords.code, beforeConvert);

                MainBL.SetRightLatAndLongIfExists(doc, latAndLongTuple);

                MovingBL.ShowWrongElementsMessage(doc, changedAnnotations);

                ApplicationSettings.GlobalType = GlobalType.Elevation;

                CloseForm();

                tg.Assimilate();
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Runs interactive coordinate acquisition from the form. It clears earlier acquire and
        /// point cloud pick settings, switches the form labels, and disables OK while
        /// AcquireBL.AcquireCoordsMode runs. It then re-raises whatever CurrentState holds
        /// afterwards.
        /// </summary>
        public static void AcquireCoordinatesMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            ApplicationSettings.ResetAcquireSettings();
            ApplicationSettings.ResetPickPointCloudSettings();

            UserForm.LabelsForAcquiring();

            // OK is disabled only while the acquisition call runs.
            UserForm.btnOK.IsEnabled = false;

            AcquireBL.AcquireCoordsMode(uiapp);

            UserForm.btnOK.IsEnabled = true;

            // CurrentState is not set here, so the next step depends on the value left by the
            // acquisition or by earlier steps.
            ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
        }

        /// <summary>
        /// Runs after the posted Acquire Coordinates command. It removes the hook, re-enables the
        /// form and picks the next request from CloseWithOK and CurrentState.
        /// </summary>
        public static void PickAcquireMultipleMode(UIApplication uiapp)
        {
            HookCBT.DeactivateHook();
            HookCBT.Reset();

            UserForm.EnableForm();

            bool closeOldForm = ApplicationSettings.CloseWithOK;

            // When CloseWithOK is true, the PickAcquireMultipleMode state requests the base point
            // processing in AfterAcquireMultipleCSFromLink; any other state just closes the
            // workflow.
            if (closeOldForm == true)
            {
                RequestId currentState = ApplicationSettings.CurrentState;

                if (currentState.Equals(RequestId.PickAcquireMultipleMode))
                {
                    ApplicationSettings.CurrentState = RequestId.AfterAcquireMultipleCSFromLink;
                    ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                }
                else
                {
                    ApplicationSettings.GlobalType = GlobalType.Elevation;
                    CloseForm();
                }

                // This return keeps the branch below from raising a second request.
                return;
            }

            // When CloseWithOK is false, PickAcquireMultipleMode moves to StateAfterCmdCnv and any
            // other state moves to RevitAPI. Either value is stored and then raised.
            bool isPickMultipleMode = false;
            RequestId state = ApplicationSettings.CurrentState;

            isPickMultipleMode = state.Equals(RequestId.PickAcquireMultipleMode);

            if (isPickMultipleMode == true)
            {
                ApplicationSettings.CurrentState = RequestId.StateAfterCmdCnv;
            }
            else
            {
                ApplicationSettings.CurrentState = RequestId.RevitAPI;
            }

            ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
        }

        /// <summary>
        /// Applies the shared coordinates acquired by the posted Acquire Coordinates command. It
        /// reads a count and a (code, unit) pair from GetActiveSiteLocation for the selected
        /// system's code. When the count is zero, it asks whether to keep the server location. Base
        /// points are moved per location only in the AfterAcquireMultipleCSFromLink state. Latitude
        /// and longitude are then written back from either the selected system or the reported
        /// pair.
        /// </summary>
        public static void AfterAcquireMultipleCSFromLink(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            MovingElement[] changedAnnotations = null;

            // Count returned by GetActiveSiteLocation. Zero triggers the dialog below, 1 skips
            // setting the coordinate system, and other values allow it.
            byte isCountPoints = 0;
            // Filled by GetActiveSiteLocation. Item1 is later passed as a coordinate system code
            // and Item2 as a unit to GetPointInCSUnits.
            var units = new ValueTuple<string, string>(string.Empty, string.Empty);

            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(15291)) + ResourceStore.GetStringConstant(15276) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(15187)));

                bool isKeepSrvLocation = false;

                isCountPoints = MainBL.GetActiveSiteLocation(doc, ApplicationSettings.SelectedCoords.code, out units);

                bool isRightDoubles = isCountPoints != 0;

                bool changeUnits = false;

                // A zero count shows a warning dialog with two command links. Only the first link
                // sets isKeepSrvLocation; the second link, Cancel or closing the dialog leave it
                // false.
                if (isRightDoubles == false)
                {
                    TaskDialog td = new TaskDialog(MultiLangController.GetStringValueByVariableName("SBPP005"))
                    {
                        AllowCancellation = true,
                        MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                        DefaultButton = TaskDialogResult.Ok,
                        MainContent = MultiLangController.GetStringValueByVariableName("SBPn12")
                    };

                    td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, MultiLangController.GetStringValueByVariableName("SBPn13"));
                    td.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, MultiLangController.GetStringValueByVariableName("SBPn14"));

                    TaskDialogResult td1 = td.Show();
                    changeUnits = td1 == TaskDialogResult.CommandLink1;
                }

                if (changeUnits == true)
                {
                    isKeepSrvLocation = true;
                }

                // Saved before the loop so the original active location can be restored by id
                // afterwards.
                var initialProjectLocationId = doc.ActiveProjectLocation.Id;

                bool metricSystemNeeded = false;
                double initialHeight = 0;

                XYZ differenceXYZ = XYZ.Zero;

                ProjectLocationSet projectLocationSet = doc.ProjectLocations;
                int projectLocationsCount = projectLocationSet.Size;

                var projectLocations = projectLocationSet.Cast<ProjectLocation>();

                List<ProjectLocation> projectLocationsList = new List<ProjectLocation>()
                {
                    projectLocations.Where(x => x.Id.Equals(initialProjectLocationId)).FirstOrDefault()
                };

                projectLocationsList.AddRange(projectLocations.Where(x => !(x.Id.Equals(initialProjectLocationId))));

                BasePointLocation initialPBP = null;
                BasePointLocation descPBP = null;

                bool isMeter = true;

                // PbpPhysic is refreshed from the document here, so sltElevation uses the current
                // physical elevation rather than an earlier stored one.
                ApplicationSettings.PbpPhysic = MainBL.GetPBPPhysicalCoords(doc);

                double sltElevation = ApplicationSettings.PntHeight - ApplicationSettings.PbpPhysic.Elevation;

                foreach (ProjectLocation desc in projectLocationsList)
                {

                    if (metricSystemNeeded == false)
                    {
                        metricSystemNeeded = true;
                        initialPBP = MainBL.GetSurveyPhysicalFromProject(doc);
                        descPBP = initialPBP;
                        initialHeight = descPBP.Elevation;
                    }
                    else
                    {
                        Transaction t = new Transaction(doc);
                        try
                        {
                            t.Start("Переключение на описание");
                            doc.ActiveProjectLocation = desc;

                            t.Commit();
                        }
                        finally
                        {
                            t?.Dispose();
                        }
                        
                        descPBP = MainBL.GetSurveyPhysicalFromProject(doc);

                        differenceXYZ = MainBL.CalculateDifferenceBetweenSurveys(initialPBP, descPBP);

                        if (Math.Abs(descPBP.Elevation - initialHeight) > 1E-5)
                        {
                            isMeter = false;
                        }
                    }

                    ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                    // Outside the AfterAcquireMultipleCSFromLink state, the loop still switches
                    // locations and checks elevations but moves nothing.
                    if (ApplicationSettings.CurrentState == RequestId.AfterAcquireMultipleCSFromLink)
                    {
                        SetProjectBasePointBL.SetProjectBasePoint(ApplicationSettings.PbpShared, doc, differenceXYZ, sltElevation);
                    }
                }

                // The original location is restored without a message, and for a single location
                // there is no ReturnSurveyPointBack call.
                if (projectLocationsCount > 1)
                {
                    var initProjLocPoint = doc.GetElement(initialProjectLocationId) as ProjectLocation;

                    Transaction t = new Transaction(doc);
                    try
                    {
                        t.Start("Возврат на активную");
                        doc.ActiveProjectLocation = initProjLocPoint;
                        t.Commit();
                    }
                    finally
                    {
                        t?.Dispose();
                    }
                }

                if (ApplicationSettings.IsKeepOrigin == true || !string.Equals(ApplicationSettings.SelectedLevel.Id, "SBPP003"))
                {
                    if (isMeter == true)
                    {
                        BasePointLocation physical = MainBL.GetSurveyPhysicalFromProject(doc);
                        BasePointLocation shared = MainBL.GetSurveySharedCoords(doc);

                        if (ApplicationSettings.IsKeepOrigin == true)
                        {
                            changedAnnotations = MainBL.KeepInternalOriginAligned(doc, physical, shared);
                        }

                        MainBL.AlignSeaLevelWithSurveyPoint(doc, ApplicationSettings.SelectedLevel);
                    }
                    else
                    {
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP005"), MultiLangController.GetStringValueByVariableName("SBPn12"));
                    }
                }

                // The coordinate system is set only when the count is not 1 and the server
                // location is not kept. For example, a count of 0 with the first link skips it, a
                // count of 0 with the second link sets it, and a count of 1 always skips it.
                if (isCountPoints != 1)
                {
                    if (isKeepSrvLocation == false)
                    {
                        try
                        {
                            MainBL.SetCSSystemToRevitProject(doc, ApplicationSettings.SelectedCoords.code);
                        }
                        catch (Exception)
                        {
                        }

                    }
                }

                ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                // By default, latitude and longitude come from the selected system. When the
                // server location is kept, they come from the code and unit that
                // GetActiveSiteLocation reported.
                if (isKeepSrvLocation == false)
                {
                    var beforeConvert = MainBL.GetPointInCSUnits(doc, ApplicationSettings.SelectedCoords.unit, ApplicationSettings.PbpShared);
                    var latAndLongTuple = WebBL.ConvertBackToWGS(ApplicationSettings.SelectedCoords.code, beforeConvert);

                    MainBL.SetRightLatAndLongIfExists(doc, latAndLongTuple);
                }
                else
                {
                    var convertToWgsInfo = MainBL.GetPointInCSUnits(doc, units.Item2, ApplicationSettings.PbpShared);
                    var latAndLongTupleToWgs = WebBL.ConvertBackToWGS(units.Item1, convertToWgsInfo);

                    MainBL.SetRightLatAndLongIfExists(doc, latAndLongTupleToWgs);
                }

                MovingBL.ShowWrongElementsMessage(doc, changedAnnotations);

                ApplicationSettings.GlobalType = GlobalType.Elevation;


                CloseForm();

                tg.Assimilate();
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Acquires coordinates from the linked model whose id is ApplicationSettings.LinkId,
        /// inside a transaction group. On success it follows the same steps as
        /// AfterAcquireMultipleCSFromLink, but moves base points only in the
        /// AcquireCoordinateSystemFromLink state. On failure the whole group, acquisition included,
        /// is rolled back.
        /// </summary>
        public static void AcquireCSFromLink(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            MovingElement[] changedAnnotations = null;

            byte isCountPoints = 0;
            var units = new ValueTuple<string, string>(string.Empty, string.Empty);

            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(14833)) + ResourceStore.GetStringConstant(15875) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(15878)));

                string acquired = string.Empty;

                MainBL.GetSurveyPhysicalFromProject(doc);

                // An empty string means success; any other value is handled as a key or message in
                // the else branch.
                acquired = AcquireBL.AcquireCoordinates(doc, ApplicationSettings.LinkId);

                // isRightDoubles first records whether acquisition succeeded and is then reused
                // for the site location count check.
                bool isRightDoubles = acquired == string.Empty;

                if (isRightDoubles == true)
                {
                    bool isKeepSrvLocation = false;

                    // Reached only after a successful acquisition.
                    isCountPoints = MainBL.GetActiveSiteLocation(doc, ApplicationSettings.SelectedCoords.code, out units);

                    isRightDoubles = isCountPoints != 0;

                    bool changeUnits = false;

                    if (isRightDoubles == false)
                    {
                        TaskDialog td = new TaskDialog(MultiLangController.GetStringValueByVariableName("SBPP005"))
                        {
                            AllowCancellation = true,
                            MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                            MainContent = MultiLangController.GetStringValueByVariableName("SBPn15")
                        };

                        td.AddCommandLink(TaskDialogCommandLinkId.CommandLink1, MultiLangController.GetStringValueByVariableName("SBPn16"));
                        td.AddCommandLink(TaskDialogCommandLinkId.CommandLink2, MultiLangController.GetStringValueByVariableName("SBPn17"));

                        TaskDialogResult td1 = td.Show();
                        changeUnits = td1 == TaskDialogResult.CommandLink1;
                    }

                    if (changeUnits == true)
                    {
                        isKeepSrvLocation = true;
                    }

                    var initialProjectLocationId = doc.ActiveProjectLocation.Id;

                    bool metricSystemNeeded = false;
                    double initialHeight = 0;

                    XYZ differenceXYZ = XYZ.Zero;

                    ProjectLocationSet projectLocationSet = doc.ProjectLocations;
                    int projectLocationsCount = projectLocationSet.Size;

                    var projectLocations = projectLocationSet.Cast<ProjectLocation>();

                    List<ProjectLocation> projectLocationsList = new List<ProjectLocation>()
                    {
                        projectLocations.Where(x => x.Id.Equals(initialProjectLocationId)).FirstOrDefault()
                    };

                    projectLocationsList.AddRange(projectLocations.Where(x => !(x.Id.Equals(initialProjectLocationId))));

                    BasePointLocation initialPBP = null;
                    BasePointLocation descPBP = null;

                    bool isMeter = true;

                    // As in AfterAcquireMultipleCSFromLink, the physical base point is re-read
                    // before the height offset is computed.
                    ApplicationSettings.PbpPhysic = MainBL.GetPBPPhysicalCoords(doc);

                    double sltElevation = ApplicationSettings.PntHeight - ApplicationSettings.PbpPhysic.Elevation;

                    foreach (ProjectLocation desc in projectLocationsList)
                    {

                        if (metricSystemNeeded == false)
                        {
                            metricSystemNeeded = true;
                            initialPBP = MainBL.GetSurveyPhysicalFromProject(doc);
                            descPBP = initialPBP;
                            initialHeight = descPBP.Elevation;
                        }
                        else
                        {
                            Transaction t = new Transaction(doc);
                            try
                            {
                                t.Start("Переключение на описание");
                                doc.ActiveProjectLocation = desc;

                                t.Commit();
                            }
                            finally
                            {
                                t?.Dispose();
                            }
                            
                            descPBP = MainBL.GetSurveyPhysicalFromProject(doc);

                            differenceXYZ = MainBL.CalculateDifferenceBetweenSurveys(initialPBP, descPBP);

                            if (Math.Abs(descPBP.Elevation - initialHeight) > 1E-5)
                            {
                                isMeter = false;
                            }
                        }

                        ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                        // Base points are moved only in the AcquireCoordinateSystemFromLink state;
                        // otherwise the loop only checks elevations.
                        if (ApplicationSettings.CurrentState == RequestId.AcquireCoordinateSystemFromLink)
                        {
                            SetProjectBasePointBL.SetProjectBasePoint(ApplicationSettings.PbpShared, doc, differenceXYZ, sltElevation);
                        }
                    }

                    if (projectLocationsCount > 1)
                    {
                        var initProjLocPoint = doc.GetElement(initialProjectLocationId) as ProjectLocation;

                        Transaction t = new Transaction(doc);
                        try
                        {
                            t.Start("Возврат на активную");
                            doc.ActiveProjectLocation = initProjLocPoint;
                            t.Commit();
                        }
                        finally
                        {
                            t?.Dispose();
                        }
                    }

                    if (ApplicationSettings.IsKeepOrigin == true || !string.Equals(ApplicationSettings.SelectedLevel.Id, "SBPP004"))
                    {
                        if (isMeter == true)
                        {
                            BasePointLocation physical = MainBL.GetSurveyPhysicalFromProject(doc);
                            BasePointLocation shared = MainBL.GetSurveySharedCoords(doc);

                            if (ApplicationSettings.IsKeepOrigin == true)
                            {
                                changedAnnotations = MainBL.KeepInternalOriginAligned(doc, physical, shared);
                            }

                            MainBL.AlignSeaLevelWithSurveyPoint(doc, ApplicationSettings.SelectedLevel);
                        }
                        else
                        {
                            TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP005"), MultiLangController.GetStringValueByVariableName("SBPn15"));
                        }
                    }

                    // Same rule as in AfterAcquireMultipleCSFromLink: there is no coordinate
                    // system change when the count is 1 or the server location is kept.
                    if (isCountPoints != 1)
                    {
                        if (isKeepSrvLocation == false)
                        {
                            try
                            {
                                MainBL.SetCSSystemToRevitProject(doc, ApplicationSettings.SelectedCoords.code);
                            }
                            catch (Exception)
                            {
                            }

                        }
                    }

                    ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);

                    if (isKeepSrvLocation == false)
                    {
                        var beforeConvert = MainBL.GetPointInCSUnits(doc, ApplicationSettings.SelectedCoords.unit, ApplicationSettings.PbpShared);
                        var latAndLongTuple = WebBL.ConvertBackToWGS(ApplicationSettings.SelectedCoords.code, beforeConvert);

                        MainBL.SetRightLatAndLongIfExists(doc, latAndLongTuple);
                    }
                    else
                    {
                        var convertToWgsInfo = MainBL.GetPointInCSUnits(doc, units.Item2, ApplicationSettings.PbpShared);
                        var latAndLongTupleToWgs = WebBL.ConvertBackToWGS(units.Item1, convertToWgsInfo);

                        MainBL.SetRightLatAndLongIfExists(doc, latAndLongTupleToWgs);
                    }

                    MovingBL.ShowWrongElementsMessage(doc, changedAnnotations);

                    ApplicationSettings.GlobalType = GlobalType.Elevation;


                    CloseForm();

                    tg.Assimilate();
                }
                else
                {
                    // RollBack undoes the acquisition, and the finally block then disposes a group
                    // that has already finished.
                    tg.RollBack();

                    // For this one key, the user sees a combined message and is sent back to a
                    // picking state instead of closing. AcquireCoordinateSystemFromLink leads to
                    // AcquireCoordinatesMode, and any other state leads to
                    // PickAcquireMultipleMode.
                    if (string.Equals(acquired, "SBPr2"))
                    {
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPP005"), MultiLangController.GetStringValueByVariableName("SBPn10") +
                            System.Environment.NewLine + MultiLangController.GetStringValueByVariableName("SBPn41"));

                        var res = ApplicationSettings.CurrentState;

                        if (res.Equals(RequestId.AcquireCoordinateSystemFromLink))
                        {
                            ApplicationSettings.CurrentState = RequestId.AcquireCoordinatesMode;
                        }
                        else
                        {
                            ApplicationSettings.CurrentState = RequestId.PickAcquireMultipleMode;

                        }

                        ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
                    }
                    else
                    {
                        // Any other non-empty result is shown as the dialog text as it stands, and
                        // the workflow ends.
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPe13"), acquired);

                        ApplicationSettings.GlobalType = GlobalType.Elevation;

                        CloseForm();
                    }
                }
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Lets the user pick reference points with point cloud labels. It clears earlier reference
        /// point settings and disables OK while PointsBL.PickPoints runs. The group is then rolled
        /// back, so document changes made during picking are undone, and only state kept outside
        /// the document survives.
        /// </summary>
        public static void ReferencePointModePointCloud(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            ApplicationSettings.ResetRefPointsSettings();

            UserForm.LabelsForPointCloud();

            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(15699)) + ResourceStore.GetStringConstant(15684) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(15691)));

                UserForm.btnOK.IsEnabled = false;

                // ReferencePointMode makes the same call with false.
                PointsBL.PickPoints(uiapp, true);

                UserForm.btnOK.IsEnabled = true;

                // Discards every document change made in this step.
                tg.RollBack();

                // CurrentState is re-raised unchanged.
                ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Works like ReferencePointModePointCloud, but with reference point labels and PickPoints
        /// called with false.
        /// </summary>
        public static void ReferencePointMode(UIApplication uiapp)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            ApplicationSettings.ResetRefPointsSettings();

            UserForm.LabelsForRefPoints();

            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(15634)) + ResourceStore.GetStringConstant(15623) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(15626)));

                UserForm.btnOK.IsEnabled = false;

                PointsBL.PickPoints(uiapp, false);

                UserForm.btnOK.IsEnabled = true;

                tg.RollBack();

                ApplicationFacade.MakeRequestWithoutForm(ApplicationSettings.CurrentState);
            }
            finally
            {
                tg?.Dispose();
            }
        }

        /// <summary>
        /// Places the base point from reference points. It locates the picked points' true position
        /// and computes a fit tolerance, then moves the base point under each location using the
        /// first entry of ApplicationSettings.Points. The usual level, coordinate system and
        /// latitude and longitude steps follow, then a result dialog that adds the tolerance when
        /// one was computed. Unless an exception escapes, the method ends by closing the form.
        /// </summary>
        public static void ReferencePlaceCoordSys(UIApplication uiapp, bool isPointCloud)
        {
            UIDocument uidoc = uiapp.ActiveUIDocument;
            Document doc = uidoc.Document;

            MovingElement[] changedAnnotations = null;

            // The starting value doubles as a marker: the same product is compared later to tell
            // whether CalculateResultTolerance replaced it.
            double fitTolerance = 10.0 * 4 * 4;

            TransactionGroup tg = new TransactionGroup(doc);
            try
            {
                tg.Start(MultiLangController.GetStringValueByVariableName("SBPn7") + ResourceStore.GetStringConstant(12929) + MultiLangController.GetStringValueByVariableName(ResourceStore.GetStringConstant(12932)));

                bool existResult = false;
                // An exception from either call is ignored. If the first call threw, existResult
                // stays false; if only the second threw, the marker tolerance remains.
                try
                {
                    existResult = PointsBL.FindingPointsTrueLocation(uidoc, isPointCloud);
                    fitTolerance = PointsBL.CalculateResultTolerance(doc, ApplicationSettings.Points);
                }
                catch (Exception)
                {
                }

                // No true location: only a message is shown, and the group is still assimilated
                // and the form closed after the finally block.
                if (existResult == false)
                {
                    TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPn7"), MultiLangController.GetStringValueByVariableName("SBPe15"));
                }
                else
                {
                    ProjectLocationSet projectLocationSet = doc.ProjectLocations;
                    int projectLocationsCount = projectLocationSet.Size;

                    bool metricSystemNeeded = false;
                    double initialHeight = 0;

                    XYZ differenceXYZ = XYZ.Zero;

                    var projectLocations = projectLocationSet.Cast<ProjectLocation>();
                    var initialProjectLocationId = doc.ActiveProjectLocation.Id;

                    List<ProjectLocation> projectLocationsList = new List<ProjectLocation>()
                    {
                        projectLocations.Where(x => x.Id.Equals(initialProjectLocationId)).FirstOrDefault()
                    };

                    projectLocationsList.AddRange(projectLocations.Where(x => !(x.Id.Equals(initialProjectLocationId))));

                    BasePointLocation initialPBP = null;
                    BasePointLocation descPBP = null;

                    bool isMeter = true;

                    double sltElevation = ApplicationSettings.PntHeight - ApplicationSettings.PbpPhysic.Elevation;

                    foreach (ProjectLocation desc in projectLocationsList)
                    {

                        if (metricSystemNeeded == false)
                        {
                            metricSystemNeeded = true;
                            initialPBP = MainBL.GetSurveyPhysicalFromProject(doc);
                            descPBP = initialPBP;
                            initialHeight = descPBP.Elevation;
                        }
                        else
                        {
                            Transaction t = new Transaction(doc);
                            try
                            {
                                t.Start("Переключение на описание");
                                doc.ActiveProjectLocation = desc;
                                t.Commit();
                            }
                            finally
                            {
                                t?.Dispose();
                            }
                            
                            descPBP = MainBL.GetSurveyPhysicalFromProject(doc);

                            differenceXYZ = MainBL.CalculateDifferenceBetweenSurveys(initialPBP, descPBP);

                            if (Math.Abs(descPBP.Elevation - initialHeight) > 1E-5)
                            {
                                isMeter = false;
                            }
                        }

                        // Both branches call Points.First(), so Points must hold at least one
                        // entry; only the non point cloud overload also receives sltElevation.
                        if (isPointCloud == true)
                        {
                            SetProjectBasePointBL.SetProjectBasePoint(doc, ApplicationSettings.Points.First(), differenceXYZ);
                        }
                        else
                        {
                            SetProjectBasePointBL.SetProjectBasePoint(doc, ApplicationSettings.Points.First(), sltElevation, differenceXYZ);
                        }
                    }

                    if (projectLocationsCount > 1)
                    {
                        var initProjLocPoint = doc.GetElement(initialProjectLocationId) as ProjectLocation;

                        Transaction t = new Transaction(doc);
                        try
                        {
                            t.Start("Возврат на активную");
                            doc.ActiveProjectLocation = initProjLocPoint;
                            t.Commit();
                        }
                        finally
                        {
                            t?.Dispose();
                        }
                        TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPf1"), MultiLangController.GetStringValueByVariableName("SBPd2"));
                    }
                    else
                    {
                        try
                        {
                            MainBL.ReturnSurveyPointBack(doc, descPBP);
                        }
                        catch (Exception)
                        {

                        }

                    }

                    if (ApplicationSettings.IsKeepOrigin == true || !string.Equals(ApplicationSettings.SelectedLevel.Id, "SBPP007"))
                    {
                        if (isMeter == true)
                        {
                            BasePointLocation physical = MainBL.GetSurveyPhysicalFromProject(doc);
                            BasePointLocation shared = MainBL.GetSurveySharedCoords(doc);

                            if (ApplicationSettings.IsKeepOrigin == true)
                            {
                                changedAnnotations = MainBL.KeepInternalOriginAligned(doc, physical, shared);
                            }

                            MainBL.AlignSeaLevelWithSurveyPoint(doc, ApplicationSettings.SelectedLevel);
                        }
                        else
                        {
                            TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPf1"), MultiLangController.GetStringValueByVariableName("SBPed1"));
                        }
                    }

                    try
                    {
                        MainBL.SetCSSystemToRevitProject(doc, ApplicationSettings.SelectedCoords.code);
                    }
                    catch (Exception)
                    {
                    }

                    ApplicationSettings.PbpShared = MainBL.GetPBPSharedCoords(doc);
                    var beforeConvert = MainBL.GetPointInCSUnits(doc, ApplicationSettings.SelectedCoords.unit, ApplicationSettings.PbpShared);
                    var latAndLongTuple = WebBL.ConvertBackToWGS(ApplicationSettings.SelectedCoords.code, beforeConvert);

                    MainBL.SetRightLatAndLongIfExists(doc, latAndLongTuple);

                    MovingBL.ShowWrongElementsMessage(doc, changedAnnotations);

                    var content = MultiLangController.GetStringValueByVariableName("SBPf2");

                    // Used only to convert and format the tolerance for display.
                    clOldConnector connector = new clOldConnector(doc);

                    // The comparison with the starting product is exact, so a computed tolerance
                    // that happens to equal it is not shown.
                    bool isToleranceInfo = fitTolerance != 10.0 * 4 * 4;

                    if (isToleranceInfo == true)
                    {
                        // The tolerance is converted out of internal length units, and its text
                        // has '.' replaced by ',' before external unit formatting. For example,
                        // text 0.5 becomes 0,5.
                        fitTolerance = connector.ConvertFromInternalUnits(doc, fitTolerance, InternalUnitType.Length);
                        var toleranceValueString = connector.ChangeTextToExternalUnitFormat(fitTolerance.ToString().Replace('.', ','), doc.GetUnits(), InternalUnitType.Length);
                        var localization = MultiLangController.GetStringValueByVariableName("SBPf1");

                        content = content + System.Environment.NewLine + localization + ": " + toleranceValueString;
                    }

                    TaskDialog.Show(MultiLangController.GetStringValueByVariableName("SBPn7"), content);
                }

                tg.Assimilate();
            }
            finally
            {
                tg?.Dispose();
            }

            // Runs after the finally block, so it happens on both the success path and the
            // no-location path.
            ApplicationSettings.GlobalType = GlobalType.Elevation;
            CloseForm();
        }

        /// <summary>
        /// Resets only the active project location to a zero offset and zero rotation at the
        /// origin, in a single transaction of its own; other locations keep their positions.
        /// </summary>
        public static void ResetCoordSys(Document doc)
        {
            XYZ vector = new XYZ(0, 0, 0);
            // NewProjectPosition takes east-west, north-south, elevation and angle, and all four
            // are zero here.
            ProjectPosition position = doc.Application.Create.NewProjectPosition(0, 0, 0, 0);
            ProjectLocation cLocation = doc.ActiveProjectLocation;

            Transaction t = new Transaction(doc);

            try
            {
                t.Start("Сброс настроек");
                // The position is applied at the origin vector (0, 0, 0).
                cLocation.SetProjectPosition(vector, position);
                t.Commit();
            }
            finally
            {
                t?.Dispose();
            }
        }

        /// <summary>
        /// Closes the form if one was opened. The field still refers to the closed form afterwards,
        /// so UserForm keeps returning that instance until ProjectBasePointForm runs again.
        /// </summary>
        public static void CloseForm()
        {
            if (userForm != null)
            {
                userForm.Close();
            }
        }
    }
}
