/*
 * Runs a two-step operation through Revit's external event mechanism. Init captures the active UI
 * document, the application and its document, then calls CreateEvents. Launch resets revertCounter
 * to 0 and raises revertExtEvent. Revit then calls Execute, which alternates between RunFirstStep
 * and RunSecondStep according to revertCounter. Launch uses revertExtEvent, which the constructor
 * does not assign, so Init must run first.
 */
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB;
using System.Windows.Controls;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.ElementsEditPanelNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.MainTopoElementsTogglerPanelNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.NewTopoElementPanelNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.EditTypePostMasterNS;
using UltimateTopographyEditTool.Entities.TransactionsNS;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoPointsManagerNS;
using WF = System.Windows.Forms;
using UltimateTopographyEditTool.Entities.SketchingNS.SketchNS;
using Common.StringNameConstants;
using UltimateTopographyEditTool.Common.EnumsNS;
using Common.EntityExternalCachingService;
using System.Windows;
using ImportList;
using UltimateTopographyEditTool.Common.RevitApiSingleInstanceNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class EditTypePostMaster : IEditTypePostMaster, IExternalEventHandler
{
    private readonly IApplicationStarter applicationStarter;
    private readonly IToposolidBuilder toposolidBuilder;
    private readonly ContourStorage contourStorage;
    private UIDocument UIDoc;
    private UIApplication uiApp;
    private ExternalEvent ExtEvent;
    private Document Doc;
    private ExternalEvent revertExtEvent;
    /// <summary>
    /// Selects the next step: 0 runs RunFirstStep and 1 runs RunSecondStep. Launch resets it to 0,
    /// and Execute flips it on each call.
    /// </summary>
    private int revertCounter;
    private ElementId pendingElementId;

    public EditTypePostMaster(IApplicationStarter applicationStarter, IToposolidBuilder toposolidBuilder, ContourStorage contourStorage)
    {
        this.applicationStarter = applicationStarter;
        this.toposolidBuilder = toposolidBuilder;
        this.contourStorage = contourStorage;
    }

    public void Init(UIApplication uiApp)
    {
        UIDoc = uiApp.ActiveUIDocument;
        this.uiApp = uiApp;
        // Doc and UIDoc both come from the same active UI document, so they stay paired until Init
        // is called again.
        Doc = uiApp.ActiveUIDocument.Document;
        CreateEvents();
    }

    public void Launch()
    {
        revertCounter = 0;
        revertExtEvent.Raise();
    }

    /// <summary>
    /// The counter is flipped before the step runs, so if a step throws, the next Execute still
    /// moves on to the other step. Example: Launch sets 0, Execute sets 1 and runs step one, and
    /// the next Execute sets 0 and runs step two. Shown code only ever stores 0 or 1, and any other
    /// value falls through with no action.
    /// </summary>
    public void Execute(UIApplication app)
    {
        switch (revertCounter)
        {
            case 0:
                revertCounter = 1;
                RunFirstStep();
                return;
            case 1:
                revertCounter = 0;
                RunSecondStep();
                return;
        }
    }

    /// <summary>
    /// Revit requires IExternalEventHandler to supply a name. Here the name comes from
    /// ConstantDecoder rather than a literal.
    /// </summary>
    public string GetName()
    {
        return ConstantDecoder.Decode(609445915);
    }
}
