namespace UltimateTopographyEditTool.Entities.CommonToolsNS.InitialSketchCurvesDefinesNS.TopographysurfaceInitialSketchDefinerNS
{
    /// <summary>
    /// Reads the boundary curves of a topography surface; InitialSketchCurvesDefines hands
    /// TopographySurface ids to it.
    /// </summary>
    internal interface ITopographysurfaceInitialSketchDefiner : IInitialSketchCurvesDefines
    {
    }
}
