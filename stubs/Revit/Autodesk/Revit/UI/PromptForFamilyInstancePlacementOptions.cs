// Stand-in for the host (Revit API): how the host prompts the user to place instances of a family type.
namespace Autodesk.Revit.UI
{
    public class PromptForFamilyInstancePlacementOptions
    {
    }
}
