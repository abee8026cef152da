/*
 * A single step that takes a topo element and returns an ITopoElement in its place.
 */
using UltimateTopographyEditTool.Common.DTO.TopoElementNS;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.SplitTopoRebuilderNS
{
    internal interface ISplitTopoRebuilder
    {
        ITopoElement Rebuild(ITopoElement topo);
    }
}
