// Stand-in for the host (Revit API): the options of a geometry request.
namespace Autodesk.Revit.DB
{
    public class Options
    {
        public bool ComputeReferences { get; set; }

        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;

        public bool IncludeNonVisibleObjects { get; set; }

        public View View { get; set; }
    }
}
