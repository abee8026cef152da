/*
 * Holds one geometry object found in an import, together with its reference and the view it was
 * seen in, and caches the object's graphics style id as its layer.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
    internal class CadGeomElement
    {
        public Reference Reference { get; }
        public GeometryObject GeomObject { get; }
        public ElementId LayerId { get; }
        public ElementId ViewId { get; }

        public CadGeomElement(Reference reference, GeometryObject geomObject, ElementId viewId)
        {
            Reference = reference;
            GeomObject = geomObject;
            LayerId = geomObject.GraphicsStyleId;
            ViewId = viewId;
        }
    }
}
