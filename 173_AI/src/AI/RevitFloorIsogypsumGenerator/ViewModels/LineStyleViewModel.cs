#if REVIT2021
using Autodesk.Revit.DB;
#else
using Autodesk.Revit.DB;
#endif

namespace AI.RevitFloorIsogypsumGenerator.ViewModels
{
    public class LineStyleViewModel
    {
        public LineStyleViewModel(GraphicsStyle lineStyle)
        {
            LineStyle = lineStyle.Id;
            Name = lineStyle.Name;
        }

        public ElementId LineStyle { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
