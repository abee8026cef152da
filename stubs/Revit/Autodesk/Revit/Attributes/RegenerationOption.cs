// Stand-in for the host (Revit API): the regeneration options of a command.
namespace Autodesk.Revit.Attributes
{
    public enum RegenerationOption
    {
        Automatic = 0,
        Manual = 1,
    }
}
