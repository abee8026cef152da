using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// One element of the take-off dialog as the highlight manager sees it: its id and whether it is highlighted now. The
/// colours are set and put back by the tool's view colorizer.
/// </summary>
internal abstract class ElementWrapper
{
    private readonly Element _element;

    private readonly IViewColorizer _colorizer;

    private bool _highlighted;

    protected ElementWrapper(Element element, IViewColorizer colorizer)
    {
        _element = element;
        _colorizer = colorizer;
    }

    public ElementId GetId() => _element?.Id ?? ElementId.InvalidElementId;

    public bool IsHighlighted() => _highlighted;

    public void Highlight(SurfaceSource source)
    {
        if (_element == null)
            return;
        // The element's own overrides are kept first, so Unhighlight can put them back.
        _colorizer.HighlightElement(_element);
        _colorizer.HighlightElement(_element, source);
        _highlighted = true;
    }

    public void Unhighlight()
    {
        if (_element != null)
            _colorizer.HideElement(_element);
        _highlighted = false;
    }
}
