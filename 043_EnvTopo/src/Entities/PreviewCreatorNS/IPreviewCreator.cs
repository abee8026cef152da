using System.Collections.Generic;
using Autodesk.Revit.DB;
using EnvTopo.GeometryEntities;

namespace EnvTopo.Entities.PreviewCreatorNS
{
    /// <summary>
    /// The preview of meshes in one direct shape; Init must run first.
    /// </summary>
    public interface IPreviewCreator
    {
        void Init(Document doc, IList<EnvMesh> envMeshes);
        void RebuildDirectShape();
        void BuildDirectShape();
    }
}
