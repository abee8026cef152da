namespace TestTreeApp.Handlers
{
    using System;
    using System.Windows.Forms;
    using Autodesk.Revit.UI;
    using TestTreeApp.TreeConnection;

    /// <summary>
    /// Runs the request the window or a mode made, in the host's API context: each mode ends by
    /// asking for the next one. The disassembly that the line deletion updater asks for takes
    /// apart the assemblies it collected. Once the session is set to end, the window is closed and
    /// the settings reset.
    /// </summary>
    public class RequestHandler : IExternalEventHandler
    {
        private readonly Request request = new Request();

        public Request Request => this.request;

        public string GetName() => "TestTreeApp: RequestHandler";

        public void Execute(UIApplication uiapp)
        {
            try
            {
                var current = this.request.Take();
                if (ApplicationSettings.GlobalType == GlobalType.Exit)
                {
                    return;
                }

                var uidoc = uiapp.ActiveUIDocument;
                switch (current)
                {
                    case RequestId.None:
                        break;
                    case RequestId.Wait:
                        Modes.WaitMode(uidoc);
                        break;
                    case RequestId.PickTree:
                    case RequestId.ResetPickTree:
                        Modes.PickTreeMode(uidoc);
                        break;
                    case RequestId.PlaceTree:
                    case RequestId.ResetPlaceTree:
                    case RequestId.ChangeFamilyPlaceTree:
                        Modes.PlaceTreeMode(uidoc, uidoc.Document, (string.Empty, ConnectionLineType.Line, string.Empty), null);
                        break;
                    case RequestId.AddTree:
                    case RequestId.ChangeFamilyAddTree:
                        Modes.AddTreeMode(uidoc);
                        break;
                    case RequestId.PlaceTag:
                        Modes.PlaceTagMode(uidoc);
                        break;
                    case RequestId.FindExisting:
                        Modes.FindExisting(uidoc);
                        break;
                    case RequestId.DeleteConnections:
                        Modes.DeleteConnections(uidoc);
                        break;
                    case RequestId.EditConnection:
                        Modes.EditConnectionMode(uidoc);
                        break;
                    case RequestId.DeleteConnection:
                        Modes.DeleteConnectionMode(uidoc);
                        break;
                    case RequestId.LineScatterGroup:
                        Modes.LineScatterGroupMode(uidoc);
                        break;
                    case RequestId.DisassembleMode:
                        foreach (var assembly in ApplicationSettings.AssemblyInstances ?? new System.Collections.Generic.List<Autodesk.Revit.DB.AssemblyInstance>())
                        {
                            ApplicationSettings.AsmblIns = assembly;
                            Modes.DisassembleMode(uidoc.Document);
                        }
                        ApplicationSettings.AssemblyInstances = null;
                        ApplicationSettings.AsmblIns = null;
                        ApplicationSettings.CurrentState = RequestId.Wait;
                        ApplicationFacade.MyForm?.MakeRequest(ApplicationSettings.CurrentState);
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(StringTable.fc(299043343), Localizer.Translate(StringTable.fc(299043447)), Environment.NewLine, Environment.NewLine, Localizer.Translate(StringTable.fc(299043400)), ex),
                    Localizer.Translate(StringTable.fc(299043504)), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                ApplicationSettings.GlobalType = GlobalType.Exit;
            }
            finally
            {
                if (ApplicationSettings.GlobalType == GlobalType.Exit)
                {
                    if (ApplicationFacade.MyForm != null)
                    {
                        ApplicationFacade.CloseForm();
                    }
                    ApplicationSettings.ResetAllSettings();
                }
            }
        }
    }
}
