/*
 * Maps a TopoElemType to an IFinishTopoCreator through one Get call.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FinishTopoCreatorFactoryNS
{
    internal interface IFinishTopoCreatorFactory
    {
        FinishTopoCreatorNS.IFinishTopoCreator Get ( TopoElemType type );
    }
}
