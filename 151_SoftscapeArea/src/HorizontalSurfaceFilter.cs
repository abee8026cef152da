namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.UI.Selection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;

// ReSharper disable ArrangeTypeModifiers
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable InvertIf
// ReSharper disable RedundantCaseLabel
sealed class HorizontalSurfaceFilter : ISelectionFilter
{
    private readonly List<BuiltInCategory> _catsCollection = new List<BuiltInCategory>
    {
        BuiltInCategory.OST_Rooms,
        BuiltInCategory.OST_MEPSpaces,
        BuiltInCategory.OST_Areas,
        BuiltInCategory.OST_HVAC_Zones
    };

    private readonly List<System.Type> _typeCollection = new List<System.Type>
    {
        typeof(TopographySurface),
        typeof(Toposolid),
        typeof(RoofBase),
        typeof(Floor),
        typeof(Ceiling)
    };

    /// <summary>
    /// Allows rooms, spaces, areas, HVAC zones and the listed surface classes, but excludes
    /// elements matching the schema storage filter. The filters are rebuilt on every call.
    /// </summary>
    public bool AllowElement(Element elem)
    {
        var newFilter = new ElementMulticategoryFilter(_catsCollection);
        var classFilter = new ElementMulticlassFilter(_typeCollection);
        var spFilter = new LogicalOrFilter(newFilter, classFilter);
        var pgExpander = SchemaStorage.CreateFilter();
        return spFilter.PassesFilter(elem) &&
               !pgExpander.PassesFilter(elem);
    }

    public bool AllowReference(Reference reference, XYZ pos)
    {
        // Only whole elements can be picked, never faces or edges.
        return false;
    }
}
