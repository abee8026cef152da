/*
 * Starts the tool's edit mode in a fixed order. It passes the surface kind chosen in the tool view
 * to the document handler, switches the tool context to MainMode.Start and then shows the view.
 */
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class EditModeStarter : IRefresher
{
    private readonly IToolViewController toolViewController;
    private readonly IDocumentHandler3 documentHandler;
    private readonly IToolContext toolContext;
    private readonly IViewController viewController;

    public EditModeStarter(IToolViewController toolViewController, IDocumentHandler3 documentHandler, IToolContext toolContext, IViewController viewController)
    {
        this.toolViewController = toolViewController;
        this.documentHandler = documentHandler;
        this.toolContext = toolContext;
        this.viewController = viewController;
    }

    public void Refresh()
    {
        var surfaceKind = GetSurfaceKind();
        documentHandler.HandleArgs(surfaceKind);
        toolContext.MainMode = UltimateTopographyEditTool.Common.EnumsNS.MainMode.Start;
        viewController.ShowView();
    }

    /// <summary>
    /// Only hands the document to the handler; unlike Refresh, it leaves the mode and the view
    /// untouched.
    /// </summary>
    public void RefreshFor(Document document)
    {
        documentHandler.HandleDocument(document);
    }

    private UltimateTopographyEditTool.Common.EnumsNS.TopoElemType GetSurfaceKind()
    {
        return toolViewController.GetSurfaceKind();
    }
}
