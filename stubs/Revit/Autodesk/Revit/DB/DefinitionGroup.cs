// Stand-in for the host (Revit API): a group of a shared parameter file.
namespace Autodesk.Revit.DB
{
    public class DefinitionGroup
    {
        public DefinitionGroup(string name)
        {
            Name = name;
        }
        public Definitions Definitions { get; } = new Definitions();
        public string Name { get; }
    }
}
