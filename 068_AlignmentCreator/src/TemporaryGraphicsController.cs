using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

internal sealed partial class TemporaryGraphicsController
{
    /// <summary>
    /// Points at the most recently constructed controller.
    /// </summary>
    public static TemporaryGraphicsController Current;
    private MultiServerService graphicsService;
    public bool IsEnabled = true;
    /// <summary>
    /// Fixed identifier used to find this handler among the service's registered and active
    /// servers.
    /// </summary>
    private Guid serverId = new Guid(StringTable.Get(-1649577691));
    private Document document;
    private UIDocument uiDocument;
    private AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode;
    private TemporaryGraphicsHandler handler;
    private TemporaryGraphicsManager graphicsManager;
    private List<HiddenKeyState> hiddenKeys = new List<HiddenKeyState>();
    private System.Drawing.Color accentColor = System.Drawing.Color.FromArgb(0, 128, 128);
    private System.Drawing.Color baseColor = System.Drawing.Color.Black;
    /// <summary>
    /// Highlight colour is copied from the shared deep blue colour at full opacity.
    /// </summary>
    private System.Drawing.Color highlightColor = System.Drawing.Color.FromArgb(255, RevitGlobals.DeepBlueColor.Red, RevitGlobals.DeepBlueColor.Green, RevitGlobals.DeepBlueColor.Blue);
    private int fontSize = 18;

    /// <summary>
    /// Sets up temporary graphics for edit mode and makes sure the handler is both registered and
    /// active with the service.
    /// </summary>
    public TemporaryGraphicsController(Document document, AlignmentCreator.Common.Modes.EditMode.Management.EditMode editMode)
    {
        this.document = document;
        uiDocument = new UIDocument(document);
        this.editMode = editMode;
        baseColor = System.Drawing.Color.FromArgb(255, RevitGlobals.NeutralBlackColor.Red, RevitGlobals.NeutralBlackColor.Green, RevitGlobals.NeutralBlackColor.Blue);
        // Current is set before the refresh calls, so code they reach can already see this
        // instance.
        Current = this;
        // Graphics are refreshed twice, first with false and then with true as the first argument.
        RefreshGraphics(false, true);
        RefreshGraphics(true, true);
        handler = new TemporaryGraphicsHandler(serverId);
        graphicsService = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.TemporaryGraphicsHandlerService) as MultiServerService;
        // Registration is skipped when the id is already present, so building a second controller
        // does not add a duplicate server.
        bool flag = !graphicsService.GetRegisteredServerIds().Any((Guid id) => id == serverId);
        if (flag)
        {
            graphicsService?.AddServer(handler);
        }
        IList<Guid> list = graphicsService?.GetActiveServerIds();
        // The active list is read back and only extended when the id is missing, which keeps other
        // active servers in place.
        bool flag2 = !list.Any((Guid id) => id == serverId);
        if (flag2)
        {
            list.Add(serverId);
            graphicsService?.SetActiveServers(list);
        }
    }

    #region TemporaryHandler
    /// <summary>
    /// Server exposed to the temporary graphics service; clicks are ignored.
    /// </summary>
    public sealed class TemporaryGraphicsHandler : ITemporaryGraphicsHandler, IExternalServer
    {
        private Guid serverId;
        public TemporaryGraphicsHandler(Guid serverId)
        {
            this.serverId = serverId;
        }

        public void OnClick(TemporaryGraphicsCommandData data) { }

        public string GetName()
        {
            return StringTable.Get(-1649577847);
        }
        public string GetDescription()
        {
            return StringTable.Get(-1649577769);
        }
        public string GetVendorId()
        {
            return StringTable.Get(-1649577678);
        }
        public ExternalServiceId GetServiceId()
        {
            return ExternalServices.BuiltInExternalServices.TemporaryGraphicsHandlerService;
        }
        public Guid GetServerId()
        {
            return serverId;
        }
    }
    #endregion
}
