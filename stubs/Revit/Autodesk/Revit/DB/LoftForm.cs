// Stand-in for the host (Revit API): the host's Form as a loft of a family document makes it (through its
// profiles; its geometry is not computed). Named LoftForm here: a public Form in this namespace would clash
// with Windows Forms' Form in the files that import both.
namespace Autodesk.Revit.DB
{
    public class LoftForm : GenericForm
    {
        public ReferenceArrayArray Profiles { get; set; } = new ReferenceArrayArray();
    }
}
