/*
 * Ways the tool can start, from Ini and Restart to external-command, Revit and test starts. Values
 * run without gaps from 0 to 11.
 */
namespace UltimateTopographyEditTool.Common.EnumsNS
{
    internal enum StartMode
    {
        Ini = 0,
        Restart = 1,
        MatchReferenceSurfaceIndividualy = 2,
        // Named by the callers; the enum lacked them.
        ExternalCommand = 3,
        FinishPostAction = 4,
        FromRevit = 5,
        MatchReference = 6,
        PointsSelectorStartMode = 7,
        RestartWithUndo = 8,
        SelectMatchPoints = 9,
        Toposolid = 10,
        XAMLTestMode = 11
    }
}
