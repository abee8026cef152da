/*
 * Picks which topography factory to use and asks it to build a topography element, either from an
 * existing element id or from a set of points with an explicit kind. The two constructor-supplied
 * factories cover TopographySurface and Toposolid. Each GetGeometry overload picks one of them
 * first, and returns null without calling any factory when none applies.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Converters;
using TopographySurface = Autodesk.Revit.DB.Architecture.TopographySurface;
using SurfaceKind = UltimateTopographyEditTool.Common.EnumsNS.TopoElemType; // SurfaceKind is 161's TopoElemType under another name
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopographyTargetResolver :
    ITopographyBuilder
{
    private readonly TopographyCreatorBase topographySnapFunctionTopographySurface;
    private readonly ToposolidBuilderBase topographySnapFunctionToposolid;

    public TopographyTargetResolver(
        TopographyCreatorBase topographySnapFunctionTopographySurface,
        ToposolidBuilderBase topographySnapFunctionToposolid)
    {
        this.topographySnapFunctionTopographySurface = topographySnapFunctionTopographySurface;
        this.topographySnapFunctionToposolid = topographySnapFunctionToposolid;
    }

    /// <summary>
    /// An invalid element id still yields a result, built by the Toposolid factory, while an
    /// element of any other unlisted type yields null.
    /// </summary>
    public ITopographyElement GetGeometry(Document document, ElementId elementId)
    {
        var result = ChooseSnapFunction(document, elementId);
        if (result is null)
        {
            return null;
        }

        var topographySnapFunction = result
            .CreateFromElementId(document, elementId);
        return topographySnapFunction;
    }

    public ITopographyElement GetGeometry(Document document, IList<XYZ> pointsToSearchTopography,
        SurfaceKind externalSnapFunctionType)
    {
        var result = ChooseSnapFunction(externalSnapFunctionType);
        if (result is null)
        {
            return null;
        }
        
        var topographySnapFunction = result
            .CreateFromPoints(document, pointsToSearchTopography);
        return topographySnapFunction;
    }

    private ITopographyFactory ChooseSnapFunction(SurfaceKind kind)
    {
        // Invalid is an expected kind that means no factory. Any enum value not listed here is
        // treated as an error and throws.
        switch (kind)
        {
            case SurfaceKind.TopographySurface:
                return topographySnapFunctionTopographySurface;
            case SurfaceKind.Toposolid:
                return topographySnapFunctionToposolid;
            case SurfaceKind.Invalid:
                return null;
            default:
                throw new ArgumentOutOfRangeException(nameof(kind), kind, null);
        }
    }

    /// <summary>
    /// An element that is neither a TopographySurface nor a Toposolid, including a null lookup
    /// result, gives null.
    /// </summary>
    private ITopographyFactory ChooseSnapFunction(Document document, ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return ChooseDefaultSnapFunction();
        }
        
        var element = document.GetElement(elementId);
        if (element is TopographySurface)
        {
            return topographySnapFunctionTopographySurface;
        }
        
        if (element is Toposolid)
        {
            return topographySnapFunctionToposolid;
        }

        return null;
    }

    private ITopographyFactory ChooseDefaultSnapFunction()
    {
        return topographySnapFunctionToposolid;
    }
}
