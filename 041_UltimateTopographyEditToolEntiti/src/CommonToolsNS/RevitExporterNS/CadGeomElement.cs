/*
 * Holds one geometry object from an imported CAD instance together with its reference and the id
 * of the view it was collected in.
 */
using System.Diagnostics.CodeAnalysis;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS;

internal class CadGeomElement
{
    [SuppressMessage("Design", "CA1024:Используйте свойства, когда это уместно")]
    public Reference Reference { get; }
    public GeometryObject GeomObject { get; }
    public ElementId LayerId { get; }
    public ElementId ViewId { get; }

    public CadGeomElement(Reference reference, GeometryObject geomObject, ElementId viewId)
    {
        Reference = reference;
        GeomObject = geomObject;
        // The layer is the graphics style id of the geometry object itself.
        LayerId = geomObject.GraphicsStyleId;
        ViewId = viewId;
    }
}
