using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Any other element of the take-off dialog (a missing element too: it has the invalid id and is never coloured).
/// </summary>
internal sealed class GenericWrapper : ElementWrapper
{
    public GenericWrapper(Element element, IViewColorizer colorizer) : base(element, colorizer)
    {
    }
}
