namespace AssemblyContentParameterSettings.Handlers
{
    using System;
    using System.Windows.Forms;
    using Autodesk.Revit.UI;
    using MainBL;

    /// <summary>
    /// Class for request processing.
    /// </summary>
    public class RequestHandler : IExternalEventHandler
    {
        private Request request = new Request();

        /// <summary>
        /// Gets the external command's Request object.
        /// </summary>
        public Request Request
        {
            get
            {
                var r = this.request;
                return r;
            }
        }

        /// <summary>
        /// Gets the handler's name.
        /// </summary>
        /// <returns>Type return parameter. The handler's name.</returns>
        public string GetName()
        {
            return "AssemblyContentParameter: RequestHandler";
        }

        /// <summary>
        /// Executes depending on the request sent through the Main application window.
        /// </summary>
        /// <param name="uiapp">Type parameter. Current UIApplication for deal with.</param>
        public void Execute(UIApplication uiapp)
        {
            // Execute runs in the host's API context, and any exception is caught here so it does
            // not reach the host.
            try
            {
                var request = RequestId.None;
                request = this.Request.Take();

                switch (request)
                {
                    case RequestId.None:
                        break;
                    case RequestId.Main:
                        Modes.MainFormMode(uiapp, false);
                        break;
                    case RequestId.CreateFamily:
                        Modes.CreateAndEditFamily(uiapp);
                        break;
                    case RequestId.MainContinue:
                        Modes.MainFormMode(uiapp, true);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(Localizer.Translate(AppMessages.ExceptionHandling) + System.Environment.NewLine + System.Environment.NewLine + Localizer.Translate(AppMessages.DEVELOPER) + ApplicationConstants.DEVEXTENTION + ex.ToString(), Localizer.Translate(AppMessages.AdditionalManuallyTitle), MessageBoxButtons.OK, MessageBoxIcon.Error);
                // After a failure, all shared state goes back to the Main request with documents
                // cleared, so the next run starts fresh.
                ApplicationSettings.ResetAllSettings();
            }
        }
    }
}
