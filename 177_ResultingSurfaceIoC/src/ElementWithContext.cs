using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// A selected element with whether its faces make the surface or are cut out of it (034 has the same pair as
/// ElementContext, of fields only).
/// </summary>
internal sealed class ElementWithContext
{
    public ElementWithContext(Element element, DocumentContext context)
    {
        Element = element;
        Context = context;
    }

    public Element Element { get; }

    public DocumentContext Context { get; }
}
