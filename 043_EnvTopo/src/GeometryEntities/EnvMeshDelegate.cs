/*
 * Declares a delegate type for callbacks that receive an EnvMesh.
 */
using Autodesk.Revit.DB;
using EnvTopo.GeometryEntities;
using EnvTopo.GeometryEntities.ResultingSurfaceIoC.Utils;

namespace EnvTopo.GeometryEntities
{
    public delegate void EnvMeshDelegate(EnvMesh envMesh);
}
