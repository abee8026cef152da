// Stand-in for the host (Revit API): options for reading an element's geometry.
namespace Autodesk.Revit.DB
{
    public class Options
    {
        public bool ComputeReferences { get; set; }

        public bool IncludeNonVisibleObjects { get; set; }

        public View View { get; set; }
    }
}
