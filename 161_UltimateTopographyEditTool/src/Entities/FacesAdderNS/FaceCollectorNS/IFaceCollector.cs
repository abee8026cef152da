/*
 * Declares face and mesh collection. One call starts from a Reference plus a Document, and the
 * others walk a GeometryObject, two of them pairing each result with its Transform as named
 * tuples.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.FacesAdderNS.FaceCollectorNS
{
    interface IFaceCollector
    {
        IList<Face> Get(Reference reference, Document doc);
        IList<Face> CollectFaces(GeometryObject geometryObject);
        IList<(Mesh mesh, Transform transform)> CollectMeshesWithTransform(GeometryObject geometryObject);
        IList<(Face face, Transform transform)> CollectFacesWithTransform(GeometryObject geometryObject);
    }
}
