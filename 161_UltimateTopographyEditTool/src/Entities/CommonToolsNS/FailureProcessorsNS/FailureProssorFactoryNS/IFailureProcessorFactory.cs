/*
 * Maps a TopoElemType value to an ITopoElemFailurePreprocessor through a single Get call.
 */
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.FailureProssorFactoryNS
{
    internal interface IFailureProcessorFactory
    {
        ITopoElemFailurePreprocessor Get ( TopoElemType type );
    }
}
