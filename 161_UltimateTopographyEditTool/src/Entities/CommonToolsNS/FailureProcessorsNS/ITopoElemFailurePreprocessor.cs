/*
 * Extends Revit's IFailuresPreprocessor with a Set call that takes a Transaction and a read-only
 * IsSlabShapeEditorFailed flag.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS
{
    internal interface ITopoElemFailurePreprocessor : IFailuresPreprocessor
    {
        void Set ( Transaction transaction );
        bool IsSlabShapeEditorFailed { get; }
    }
}
