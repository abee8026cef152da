/*
 * Receives work from Revit's external-event mechanism and routes it to the matching mode method on
 * ProjectBasePoint.Modes. On each Execute call the handler takes one RequestId from its Request
 * object and switches on it, and several pairs of ids share one mode method. An exception becomes
 * a localized error dialog, after which the keyboard hook and application settings are reset. The
 * finally block runs after errors too: when the global type setting equals 1, it closes the
 * handlers, clears the user form reference, and resets the hook and settings again.
 */
using Autodesk.Revit.UI;
using System;
using Visibility = System.Windows.Visibility;

using Parameter = Autodesk.Revit.DB.Parameter;
using System.Windows.Forms;
using SetProjectBasePoint.MultiLang;
using SetProjectBasePoint.PressKeyNS;

namespace SetProjectBasePoint.Handlers
{
    public class RequestHandler : IExternalEventHandler
    {
        /// <summary>
        /// There is one Request instance per handler. The property exposes it but cannot replace
        /// it, so Execute always reads from the same object.
        /// </summary>
        private Request m_request = new Request();
        public Request Request => m_request;

        /// <summary>
        /// Revit uses this name to identify the handler, for example when reporting on the external
        /// event.
        /// </summary>
        public string GetName() => "SlabPipeholes_Request";


        /// <summary>
        /// Revit invokes this from its own API context when the external event is raised, which is
        /// what allows the mode methods to work with the UIApplication.
        /// </summary>
        public void Execute(UIApplication uiapp)
        {
            RequestId request;


            try
            {
                request = Request.Take();

                switch (request)
                {
                    // None, and any id not listed below, falls through with no action, but the
                    // finally block still runs.
                    case RequestId.None:
                        break;
                    case RequestId.LocPostCommand:
                        ProjectBasePoint.Modes.SetLocationCommand(uiapp);
                        break;
                    case RequestId.SetProjectBasePoint:
                        ProjectBasePoint.Modes.SetProjectBasePoint(uiapp);
                        break;
                    case RequestId.Wait:
                        ProjectBasePoint.Modes.WaitMode(uiapp);
                        break;
                    case RequestId.MainMode:
                        ProjectBasePoint.Modes.MainMode(uiapp);
                        break;
                    case RequestId.RepairMode:
                        ProjectBasePoint.Modes.RepairMode(uiapp);
                        break;
                    // Both ids reach the same call with only uiapp passed, so the elevation
                    // variant is not told apart here. The same holds for the other paired cases
                    // below.
                    case RequestId.PickAquireMode:
                    case RequestId.PickAquireModeWithElevation:
                        ProjectBasePoint.Modes.AcquireCoordinatesMode(uiapp);
                        break;
                    case RequestId.AcquireNormalCSFromLink:
                    case RequestId.AcquireNormalCSFromLinkWithElevation:
                        ProjectBasePoint.Modes.AcquireCSFromLink(uiapp);
                        break;
                    case RequestId.PostableMultipleAquireMode:
                    case RequestId.PostableMultipleAquireWithElevationMode:
                        ProjectBasePoint.Modes.AcquirePostableMultipleCommand(uiapp);
                        break;
                    case RequestId.AcquireMultipleCSFromLink:
                    case RequestId.AcquireMultipleCSFromLinkWithElevation:
                        ProjectBasePoint.Modes.PickAcquireMultipleMode(uiapp);
                        break;
                    case RequestId.AfterAcquireMultipleForElevationSetting:
                        ProjectBasePoint.Modes.AfterAcquireMultipleCSFromLink(uiapp);
                        break;
                    case RequestId.RefPickPointsMode:
                        ProjectBasePoint.Modes.ReferencePointMode(uiapp);
                        break;
                    case RequestId.RefPlaceCoordSys:
                        // The two placement ids differ only in this flag, which is false here and
                        // true for the point-cloud variant.
                        ProjectBasePoint.Modes.ReferencePlaceCoordSys(uiapp, false);
                        break;
                    case RequestId.RefPlaceCoordSysPointCloud:
                        ProjectBasePoint.Modes.ReferencePlaceCoordSys(uiapp, true);
                        break;
                    case RequestId.ConvertCoordsysMode:
                        ProjectBasePoint.Modes.ConvertCoordsysMode(uiapp);
                        break;
                    case RequestId.AcquireFromPointCloud:
                    case RequestId.AcquireFromPointCloudAndSetElevation:
                        ProjectBasePoint.Modes.AcquireFromPointCloudMode(uiapp);
                        break;
                    case RequestId.RefPickPointsModePointCloud:
                        ProjectBasePoint.Modes.ReferencePointModePointCloud(uiapp);
                        break;
                }
            }
            catch (Exception ex)
            {
                // Builds a dialog from localized strings plus the full exception text, then
                // deactivates and resets the hook and resets all settings so the next request
                // starts from a reset state.
                string message = string.Empty;
                message += MultiLangController.GetStringValueByVariableName("Application_was_canceled_or_terminated") + System.Environment.NewLine;
                message += System.Environment.NewLine;
                message += MultiLangController.GetStringValueByVariableName("Error_message_MRP") + "ExecuteRequestHandler-基準点取得: ";

                message += ex.ToString();

                MessageBox.Show(message, MultiLangController.GetStringValueByVariableName("Project_Coordinate_error"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                HookCBT.DeactivateHook();
                HookCBT.Reset();
                ApplicationSettings.ResetAllSettings();
            }

            finally
            {
                // After an exception, the catch block has already called ResetAllSettings, so the
                // GlobalType read here reflects the values left by that reset.
                if ((int)ApplicationSettings.GlobalType == 1)
                {
                    ApplicationFacade.CloseHandlers();
                    ProjectBasePoint.Modes.UserForm = null;
                    HookCBT.DeactivateHook();
                    ApplicationSettings.ResetAllSettings();
                    HookCBT.Reset();
                }
            }
        }
    }
}
