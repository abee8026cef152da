using Autodesk.Revit.DB;
using PasteCurb.Common.DTOClasses;

namespace PasteCurb.Entities.FailureProcessorNS
{
    public interface ICurbFailureProcessor
    {
        void Set(Transaction trans);

        CurbFailureResult GetResult();
    }
}
