using Autodesk.Revit.DB;
using JetBrains.Annotations;
using ResultingSurfaceIoC.Entities.LineNS;
using ResultingSurfaceIoC.Entities.TriangleCreators.Interfaces;
using ResultingSurfaceIoC.Utils.ResultingSurfaceIoC.Utils;




#if Debug2020 || Debug2021 || Release2020 || Release2021

namespace ResultingSurfaceIoC.PublicClassesNS.PublicPointsAlignerNS
{
    public class PublicPointsAligner
    {

        #region Constructors
        public PublicPointsAligner()
        {

        }
        #endregion

    }
}
#endif
