/*
 * Declares one call that produces a Face from a source Face, two Transforms and a GeometryElement.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FacesTransformerNS
{
    interface IFacesTransformer
    {
        Face Transform(Face face, Transform docTransform, Transform instanceTransform, GeometryElement geometryElement);
    }
}
