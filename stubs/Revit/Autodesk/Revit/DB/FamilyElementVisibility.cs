// Stand-in for the host (Revit API): at which detail levels a family element is shown.
namespace Autodesk.Revit.DB
{
    public class FamilyElementVisibility
    {
        public bool IsShownInCoarse { get; set; } = true;
        public bool IsShownInMedium { get; set; } = true;
        public bool IsShownInFine { get; set; } = true;
    }
}
