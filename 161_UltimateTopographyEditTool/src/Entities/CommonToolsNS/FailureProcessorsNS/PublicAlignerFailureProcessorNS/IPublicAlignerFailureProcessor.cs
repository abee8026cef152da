/*
 * Extends Revit's IFailuresPreprocessor with one Set call that takes a Transaction.
 */
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.FailureProcessorsNS.PublicAlignerFailureProcessorNS
{
    internal interface IPublicAlignerFailureProcessor:IFailuresPreprocessor
    {
        void Set ( Transaction trans );

    }
}
