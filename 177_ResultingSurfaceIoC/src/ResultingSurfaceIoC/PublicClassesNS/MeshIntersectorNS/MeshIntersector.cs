/*
 * Declares only a parameterless constructor and no fields or methods, so creating an instance does
 * no work.
 */
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;

namespace ResultingSurfaceIoC.PublicClassesNS.MeshIntersectorNS
{
    public class MeshIntersector
    {
        #region Constructors
        public MeshIntersector()
        {
        }
        #endregion
    }
}
