namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
#region Namespaces

using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

#endregion

/// <summary>
///     Фабрика обёрток элементов Ревит
/// </summary>
internal sealed class ElementWrapperFactory : ElementFactoryBase
{
    private readonly IViewColorizer _colorizer;

    public ElementWrapperFactory(IViewColorizer colorizer)
    {
        _colorizer = colorizer;
    }

    /// <summary>
    /// Topography surfaces get a dedicated wrapper; every other element, including a null lookup
    /// result, gets the generic one.
    /// </summary>
    public ElementWrapper Create(Document doc, ElementId id)
    {
        Element element = doc.GetElement(id);
        if (element is TopographySurface surface)
            return new SurfaceWrapper(surface, _colorizer);
        return new GenericWrapper(element, _colorizer);
    }
}
