/*
 * Switches the active curve-drawing tool. A filter from the factory configures the plugin host,
 * reports whether the tool keeps several curves, and supplies curves that become document elements
 * inside one transaction. The controller holds the document, the current chain endpoint and an
 * element-pair selector as shared state. SetCurveType(UIApplication) must run first, because it
 * stores the application and document that GetCurveCreator and CreateGeoemetryModels use, and it
 * creates the selector. Created elements are recorded on the endpoint and announced through the
 * change notifier. When the alignment tools plugin has an active chain, they are also handed to
 * the pair selector.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Entities.Data;
using CurveDrawerNS.Misc;
using RevitWPFConnector.Common.UITools;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class CurveDrawingController : ICurveTypeSetter
{
    private readonly IFilterFactory _filterFactory;
    private readonly IPluginHost _pluginHost;
    private readonly ChangeNotifier _changeNotifier;

    private UIApplication _uiapp;
    private Document _doc;
    private CurveEndpoint _curveEndpoint;
    private readonly IToolConfigurator _toolConfigurator;
    private readonly IDirectShapeManager _directShapeManager;
    private ElementPairSelector _elementPairSelector;

    public void SetCurveType(UIApplication uiapp)
    {
        _uiapp = uiapp;
        _doc = uiapp.ActiveUIDocument.Document;
        // Empties the endpoint before the selector is created, so the document starts with no
        // chain endpoint.
        SetCurveType();
        _elementPairSelector = new ElementPairSelector(_doc);
    }

    public void SetCurveType(EnvCurveType type)
    {
        var creator = GetCurveCreator(type);
        var capabilities = creator.GetCapabilities();
        _pluginHost.Configure(capabilities);
        // The filter decides from the current endpoint whether the tool takes several curves. That
        // answer chooses below between building curves and resetting the pair selector.
        var mutipleCurveInTool = creator.AllowSelection(_curveEndpoint);
        // An empty list is announced first, so listeners see the list cleared before any newly
        // created elements are reported.
        _changeNotifier.RaiseCurvesChanged(new List<Curve>());
        IList<Curve> curves;
        // Both operands are already-computed booleans, so the non-short-circuit & acts as a plain
        // and: only LineFilletSpiral in multi-curve mode takes the exit branch.
        var needsToExit = type.Equals(EnvCurveType.LineFilletSpiral) & mutipleCurveInTool;

        if (needsToExit)
        {
            _curveEndpoint = CurveEndpoint.CreateEmpty();
            WinAPIUtils.SendEsc();
        }
        else
        {
            // An active chain continues from the filter's endpoint; otherwise the next curve
            // starts with none.
            _curveEndpoint = _pluginHost.IsChainActive() ? creator.GetEndpoint() : CurveEndpoint.CreateEmpty();
        }

        if (!mutipleCurveInTool)
        {
            _elementPairSelector?.Reset();
        }
        else
        {
            curves = creator.GetCurves();

            if (curves.Any()){
                var createdElements = CreateGeoemetryModels(curves, creator.GetCurveSettings());

                // The ?. together with == true makes a missing controller instance count as no
                // highlight instead of throwing.
                var needsCurveHighlight = AlignmentToolsController.Instance?.CurrentPlugin.Equals(Plugin.AlignmentTools) == true
                                          && _pluginHost.IsChainActive();
                if (needsCurveHighlight)
                    HighlightCurve(creator, createdElements);
            }
            else{
                _elementPairSelector?.Reset();
            }
        }
    }

    private void HighlightCurve(IElementSelectionFilter creator, IList<EnvCurveElement> createdElements)
    {
        try
        {
            // Only a CurvePickCommand filter pushes the first created element into the pair
            // selector; any other filter type resets it.
            var isNewElement = creator is CurvePickCommand;
            if (isNewElement){
                _elementPairSelector?.PushElement(createdElements.FirstOrDefault());
            }
            else{
                _elementPairSelector?.Reset();
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    public void SetCurveType()
    {
        _curveEndpoint = CurveEndpoint.CreateEmpty();
    }
    private List<EnvCurveElement> CreateGeoemetryModels(IList<Curve> curves, CurveSettings curveSettings)
    {
        var createdElements = new List<EnvCurveElement>();
        var t = new Transaction(_doc);
        try
        {
            t.Start(nameof(CreateGeoemetryModels).Tr());

            foreach (var curve in curves)
            {
                var element = _directShapeManager.CreateElement(curve);
                // Curves the manager cannot turn into an element are skipped and left out of the
                // returned list.
                if (element == null)
                    continue;
                createdElements.Add(element);
                // Each created element, fetched again from the document by its id, is recorded on
                // the endpoint.
                _curveEndpoint.SetElement(_doc.GetElement(element.Id));
            }

            // This tests the input curves, not the created elements, so the notification goes out
            // even when every curve was skipped.
            if (curves.Any())
                _changeNotifier.RaiseCurvesChanged(createdElements);

            t.Commit();
        }
        finally
        {
            // Dispose runs even when element creation throws, so the transaction is released on
            // every path.
            t.Dispose();
        }
        // This is reached only after a successful commit; an exception skips it.
        _toolConfigurator.Complete();
        return createdElements;
    }

    private IElementSelectionFilter GetCurveCreator(EnvCurveType type)
    {
        var creator = _filterFactory.CreateFilter(_uiapp, type);
        return creator;
    }
}
