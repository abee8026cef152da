namespace TreeAreaOutline.Handlers.ApplicationHandlers
{
    using System;
    using Autodesk.Revit.UI;
    using TreeAreaOutline.MainBL;
    using TreeAreaOutline.Settings;
    using WinForms = System.Windows.Forms;

    /// <summary>
    /// Runs the request the window or the pick loop made, in the host's API context: a pick round,
    /// the type change, or the outlines' creation or edit. Once the session is set to end, the
    /// window and the handlers are closed and the settings reset.
    /// </summary>
    public class RequestHandler : IExternalEventHandler
    {
        private readonly Request request = new Request();

        public Request Request => this.request;

        public string GetName() => "TreeAreaOutline: RequestHandler";

        public void Execute(UIApplication uiapp)
        {
            try
            {
                var current = this.request.Take();
                switch (current)
                {
                    case RequestId.None:
                        break;
                    case RequestId.PickElements:
                    case RequestId.PickFillRegions:
                        Modes.PickProcessorMode(uiapp, current);
                        break;
                    case RequestId.EditFillRegionType:
                        Modes.EditFillRegionTypeMode(uiapp);
                        break;
                    case RequestId.WorkWithFilledRegions:
                        Modes.WorkWithFilledRegions(uiapp);
                        break;
                }
            }
            catch (Exception exc)
            {
                WinForms.MessageBox.Show(LocalizationHelper.Localize("error_MessageBox_Title") +
                    System.Environment.NewLine +
                    System.Environment.NewLine +
                    LocalizationHelper.Localize("error_MessageBox") + " support@company.example" + exc.ToString(),
                    LocalizationHelper.Localize("error_MessageBox_Title"),
                    WinForms.MessageBoxButtons.OK,
                    WinForms.MessageBoxIcon.Stop);
                GlobalSettings.GlobalType = GlobalType.Exit;
            }
            finally
            {
                if (GlobalSettings.GlobalType == GlobalType.Exit)
                {
                    ApplicationFacade.CloseForm();
                    GlobalSettings.KeyInterceptionByAutoHotkey?.Disable();
                    GlobalSettings.ResetAllSettings();
                }
            }
        }
    }
}
