using System.Collections.Generic;
using Autodesk.Revit.DB;
using prjShapeProgress;

namespace ShapeByTopography
{
    /// <summary>
    /// What GetTopoLinesFromListOfMesh shares across its meshes: the widened bounds, the progress
    /// window and the lists that each mesh's triangles and topolines are added to.
    /// </summary>
    public class MeshTopoContext
    {
        public double OffsetStep;
        public double OffsetX;
        public double OffsetY;
        public double OffsetZ;
        public clShapeByTopography Owner;
        public frmProgress ProgressForm;
        public List<Line> TopoLines;
        public List<clTriangle> Triangles;

        /// <summary>
        /// Reads one mesh into the shared lists (OffsetX..OffsetStep are its MinX, MaxX, MinY, MaxY).
        /// </summary>
        public object BuildMeshTopolines(Mesh mesh) =>
            Owner.MeshTopolineLinqInit(mesh, OffsetX, OffsetY, OffsetZ, OffsetStep, ProgressForm, ref Triangles, ref TopoLines);
    }
}
