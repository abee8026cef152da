using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.ToposolidFailurePreProcessorNS
{
    /// <summary>
    /// The failure preprocessor that toposolid transactions are committed with: Set hands it the
    /// transaction, and IsSlabShapeEditorFailed tells afterwards whether the shape edit failed.
    /// </summary>
    internal interface IToposolidFailurePreProcessor : ITopoElemFailurePreprocessor
    {
    }
}
