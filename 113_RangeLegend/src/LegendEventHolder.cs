/*
 * Keeps one legend generation handler and its external event in static fields so they can be
 * raised later. Both getters return null until InitializeLegendEvent runs, and each call replaces
 * the pair with a handler bound to the given document.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;


sealed class LegendEventHolder
{
    static private ExternalEvent _rangeLegendExtEvent;

    static private LegendGenerationHandler _rangeLegendExtEventHandler;

    public static ExternalEvent GetLegendEvent()
    {
        return _rangeLegendExtEvent;
    }

    public static LegendGenerationHandler GetLegendHandler()
    {
        return _rangeLegendExtEventHandler;
    }

    public static void InitializeLegendEvent(
        Document doc
        )
    {
        _rangeLegendExtEventHandler = new LegendGenerationHandler(doc);
        _rangeLegendExtEvent = ExternalEvent.Create(_rangeLegendExtEventHandler);
    }
}
