/*
 * Kinds of topography element. Topography aliases TopographySurface, so both are 0: a switch
 * cannot list both as cases, and ToString of 0 may give either name. No member has the value 9.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum TopoElemType
    {
        TopographySurface = 0,
        Toposolid = 1,
        Invalid = 2,
        Triangulation = 3,
        // Named by the callers; the enum lacked them.
        NonSupport = 4,
        Piping = 5,
        Standard = 6,
        TinManual = 7,
        Topo = 8,
        Topography = TopographySurface,
        ToposolidLink = 10,
        Toposurface = 11,
        TriangulationTopo = 12,
        Undefined = 13
    }
}
