// Stand-in for the host (Revit API): the id of a failure definition.

namespace Autodesk.Revit.DB
{
    public class FailureDefinitionId : GuidEnum
    {
        public FailureDefinitionId(System.Guid guid) : base(guid)
        {
        }
    }
}
