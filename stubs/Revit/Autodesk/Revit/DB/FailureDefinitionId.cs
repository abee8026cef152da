// Stand-in for the host (Revit API): the id of a failure definition.

namespace Autodesk.Revit.DB
{
    public class FailureDefinitionId
    {
        public FailureDefinitionId(System.Guid guid)
        {
            Guid = guid;
        }

        public override bool Equals(object obj) => obj is FailureDefinitionId other && other.Guid == Guid;

        public override int GetHashCode() => Guid.GetHashCode();

        public System.Guid Guid { get; }
    }
}
