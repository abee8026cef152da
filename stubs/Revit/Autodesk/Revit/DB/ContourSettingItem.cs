// Stand-in for the host (Revit API): one contour range of a ContourSetting (start, stop, step, subcategory).
namespace Autodesk.Revit.DB
{
    public class ContourSettingItem
    {
        internal ContourSettingItem(double start, double stop, double step, ElementId subCategoryId)
        {
            Start = start;
            Stop = stop;
            Step = step;
            SubCategoryId = subCategoryId;
        }

        public double Start { get; }
        public double Stop { get; }
        public double Step { get; }
        public ElementId SubCategoryId { get; }
    }
}
