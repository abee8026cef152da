// Stand-in for the host (Revit API): the type of a host element, with its compound structure.
namespace Autodesk.Revit.DB
{
    public class HostObjAttributes : ElementType
    {
        private CompoundStructure _structure;
        public CompoundStructure GetCompoundStructure() => _structure;
        public void SetCompoundStructure(CompoundStructure structure) => _structure = structure;
    }
}
