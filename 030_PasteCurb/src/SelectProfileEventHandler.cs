/*
 * External event handler that, when Revit raises the event, builds a RailingTypeViewModel for the
 * active document and shows a SelectProfileView bound to it through ShowWindow.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PasteCurb.Entities.CurbCreationWindowNS.CurbCreationWindowEventNS;
using PasteCurb.Entities.CurbCreationWindowNS.View;

internal sealed partial class SelectProfileEventHandler : IExternalEventHandler, ICurbCreationWindowHandler
{
    private readonly IMultiLangService _mlm;
    private Document _doc;
    private UIApplication _app;

    public SelectProfileEventHandler(IMultiLangService mlm)
    {
        _mlm = mlm;
    }

    public void Execute(UIApplication app)
    {
        // These are stored on every run, so they refer to the latest event's application and
        // document.
        _app = app;
        _doc = app.ActiveUIDocument.Document;
        var vm = new RailingTypeViewModel(_doc);
        var view = new SelectProfileView { DataContext = vm };
        ShowWindow(view);
    }
    public string GetName()
    {
        return "Show window hendler";
    }
}
