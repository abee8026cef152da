/*
 * Hands out preview topo elements by delegating to one of two injected factories, one for
 * topography surfaces and one for toposolids. The factory is picked either from the Revit element
 * behind an element id or from a TopoElemType value. When no factory fits, the public methods
 * return null instead of an element, so callers must handle a null result.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.TopographysurfaceTopoElementFactoryNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS.ToposolidElementFactoryNS;
using ArgumentOutOfRangeException = System.ArgumentOutOfRangeException;
using System.Collections.Generic;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.TopoElementFactoryNS;

internal class TopoElementMainFactory : ITopoElementMainFactory
{
    private readonly ITopographysurfaceTopoElementFactory _topographysurfaceTopoElementFactory;
    private readonly IToposolidElementFactory _toposolidElementFactory;

    public TopoElementMainFactory(ITopographysurfaceTopoElementFactory topographysurfaceTopoElementFactory,
        IToposolidElementFactory toposolidElementFactory)
    {
        _topographysurfaceTopoElementFactory = topographysurfaceTopoElementFactory;
        _toposolidElementFactory = toposolidElementFactory;
    }

    public ITopoElement? CreatePreviewTopoElement(Document doc, ElementId elemId)
    {
        ITopoElementFactory? factory = GetFactory(doc, elemId);
        // Null when the element is neither a TopographySurface nor a Toposolid.
        return factory is null ? null : factory.CreatePreviewTopoElement(doc, elemId);
    }

    public ITopoElement? CreatePreviewTopoElementFromPoints(Document doc, IList<XYZ> points,
        TopoElemType topoElementType)
    {
        ITopoElementFactory? factory = GetFactoryByType(topoElementType);
        // Points go through CreateTopoElement, not the id-based preview method, on whichever
        // factory the type selects.
        return factory is null ? null : factory.CreateTopoElement(doc, points);
    }

    private ITopoElementFactory? GetFactoryByType(TopoElemType topoElementType)
    {
        switch (topoElementType)
        {
            case TopoElemType.TopographySurface:
                return _topographysurfaceTopoElementFactory;
            case TopoElemType.Toposolid:
                return _toposolidElementFactory;
            case TopoElemType.Invalid:
                return null;
            // Enum values beyond the three handled cases throw rather than return null, so a new
            // TopoElemType member needs its own case here.
            default: throw new ArgumentOutOfRangeException(nameof(topoElementType), topoElementType, null);
        }
    }
    private ITopoElementFactory? GetFactory(Document doc, ElementId elemId)
    {
        // An invalid id means there is no source element, so the default factory is used and the
        // element is never looked up.
        if (elemId.Equals(ElementId.InvalidElementId)) return GetDefaultFactory();
        // If no element matches the id, both type checks below fail and the method returns null.
        Element elem = doc.GetElement(elemId);
        if (elem is TopographySurface) return _topographysurfaceTopoElementFactory;
        if (elem is Toposolid) return _toposolidElementFactory;
        return null;
    }
    /// <summary>
    /// The default is the toposolid factory.
    /// </summary>
    private ITopoElementFactory? GetDefaultFactory()
    {
        return _toposolidElementFactory;
    }
}
