// Stand-in for the host (Revit API): the failure definitions registered with the host.
namespace Autodesk.Revit.DB
{
    public class FailureDefinitionRegistry
    {
        public FailureDefinition FindFailureDefinition(FailureDefinitionId id) => FailureDefinition.Find(id);
    }
}
