/*
 * Forwards tool lifecycle calls to callbacks supplied through Configure(Action, …). When a count
 * callback allows, it attaches the connector host until the document next changes.
 * Configure(Document) and Prepare(Document) each record the document, may attach the host and hook
 * DocumentChanged, run their callback, and then update the direct shape. The first change in that
 * document unhooks the handler and detaches the host, so each attachment lasts for one change.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using System;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

class DocumentEventRelay : IToolConfigurator
{
    private readonly IDirectShapeManager shapeManager;
    private readonly IConnectorHost connectorHost;
    private Action onConfigure;
    private Action onPrepare;
    private Action onComplete;
    private Func<int> countGetter;
    private Action<int> countSetter;
    private Document document;
    private Func<int> configureAttachCount;
    private Func<int> prepareAttachCount;
    public DocumentEventRelay(IDirectShapeManager shapeManager, IConnectorHost connectorHost)
    {
        this.shapeManager = shapeManager;
        this.connectorHost = connectorHost;
    }
    public void Configure(Action configure, Action prepare, Action complete, Func<int> getCount, Action<int> setCount, Func<int> configureCount, Func<int> prepareCount)
    {
        onConfigure = configure;
        onPrepare = prepare;
        onComplete = complete;
        countGetter = getCount;
        countSetter = setCount;
        configureAttachCount = configureCount;
        prepareAttachCount = prepareCount;
    }
    public void Configure(Document doc)
    {
        document = doc;
        var count = configureAttachCount?.Invoke() ?? 0;
        // Configuration attaches only for a count of 2 or more, while Prepare attaches for 1 or
        // more. With no count callback the count is 0 and nothing attaches.
        if (count > 1)
        {
            connectorHost.Attach();
            doc.Application.DocumentChanged += OnDocumentChanged;
        }
        onConfigure?.Invoke();
        shapeManager.UpdateShape(doc);
        return;
    }
    private void OnDocumentChanged(object sender, DocumentChangedEventArgs e)
    {
        if (!e.GetDocument().Equals(document)) return;
        document.Application.DocumentChanged -= OnDocumentChanged;
        connectorHost.Detach(new Autodesk.Revit.UI.UIDocument(document));
        return;
    }
    public void Prepare(Document doc)
    {
        document = doc;
        var count = prepareAttachCount?.Invoke() ?? 0;
        if (count > 0)
        {
            connectorHost.Attach();
            doc.Application.DocumentChanged += OnDocumentChanged;
        }
        onPrepare?.Invoke();
        shapeManager.UpdateShape(doc);
        return;
    }
    public void Complete()
    {
        onComplete?.Invoke();
    }
    public int GetCount()
    {
        // -1 signals that no count getter was configured.
        var count = countGetter?.Invoke() ?? -1;
        return count;
    }
    public void Configure(int count)
    {
        countSetter?.Invoke(count);
    }
}
