/*
 * Selects the planar faces of a legend component's solid geometry whose normal IsCollinearTo
 * reports as collinear with negative world Y. These are the faces the tag factory tags one by one.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using RevitLegendGenerator.Entities.Geometry;
using RevitLegendGenerator.Utils.Extensions;

namespace RevitLegendGenerator.Entities.Tags;

public class RevitTagFacesFactory : ITagFacesFactory {
    private readonly IElementGeometryFactory _elementGeometryFactory;

    public RevitTagFacesFactory(IElementGeometryFactory elementGeometryFactory) {
        _elementGeometryFactory = elementGeometryFactory;
    }
    
    /// <summary>
    /// All solids are flattened into one list; non-planar faces are dropped, and the result may be
    /// empty.
    /// </summary>
    public IReadOnlyList<PlanarFace> FindLegendComponentTagFaces(Element legendComponent) {
        return _elementGeometryFactory
            .GetSolidGeometry(legendComponent)
            .SelectMany(solid => solid.Faces.OfType<PlanarFace>())
            .Where(face => face.FaceNormal.IsCollinearTo(-XYZ.BasisY))
            .ToList();
    }
}
