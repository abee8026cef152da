namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.ToposolidIniSketchCurveDefiner
{
    /// <summary>
    /// Reads the sketch curves of a toposolid; InitialSketchCurvesDefines hands Toposolid ids to it.
    /// </summary>
    internal interface IToposolidIniSketchCurveDefiner : IInitialSketchCurvesDefines
    {
    }
}
