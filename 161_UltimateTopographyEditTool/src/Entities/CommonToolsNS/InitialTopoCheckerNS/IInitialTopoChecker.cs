/*
 * IsValid returns a bool for a given ITopoElement.
 */
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialTopoCheckerNS
{
    internal interface IInitialTopoChecker
    {
        bool IsValid ( ITopoElement topoElement );
    }
}
