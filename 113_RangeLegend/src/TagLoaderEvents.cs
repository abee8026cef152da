/*
 * Keeps one DefaultTagLoadHandler and its external event in static fields so they can be raised
 * later. Both getters return null until InitializeTagLoader runs, and each call replaces the pair
 * with a handler bound to the given document.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;


sealed class TagLoaderEvents
{
    static private ExternalEvent _rangeLegendMaterialTagFinderExtEvent;

    static private IExternalEventHandler _rangeLegendMaterialTagFinder;

    public static ExternalEvent GetTagLoaderEvent()
    {
        return _rangeLegendMaterialTagFinderExtEvent;
    }

    public static IExternalEventHandler GetTagLoaderHandler()
    {
        return _rangeLegendMaterialTagFinder;
    }

    public static void InitializeTagLoader(
        Document doc
        )
    {
        _rangeLegendMaterialTagFinder = new DefaultTagLoadHandler(doc);
        _rangeLegendMaterialTagFinderExtEvent = ExternalEvent.Create(_rangeLegendMaterialTagFinder);
    }
}
