/*
 * Wraps a Revit MeshTriangle with the id of the mesh it came from and its own generated id. The
 * generated id is two new GUIDs joined by a resource string. groupId, triangle and get_Index only
 * forward to these fields.
 */
using Autodesk.Revit.DB;
using System;

namespace GetOverlappingTopographyTriangles
{
    public class IndexedMeshTriangle
    {
        public MeshTriangle MeshTriangle;
        public string MeshId = string.Empty;
        public string Id = string.Empty;

        public string groupId => MeshId;
        public MeshTriangle triangle => MeshTriangle;
        public uint get_Index(int index) => MeshTriangle.get_Index(index);

        /// <summary>
        /// MeshId stays empty with this constructor.
        /// </summary>
        public IndexedMeshTriangle(MeshTriangle MeshTriangle)
        {
            Id = Guid.NewGuid().ToString() + ResourceStrings.ev(2071972459) + Guid.NewGuid().ToString();
            this.MeshTriangle = MeshTriangle;
        }

        public IndexedMeshTriangle(MeshTriangle MeshTriangle, string meshId)
        {
            MeshId = meshId;
            Id = Guid.NewGuid().ToString() + ResourceStrings.ev(2071972459) + Guid.NewGuid().ToString();
            this.MeshTriangle = MeshTriangle;
        }
    }
}
