/*
 * Drawing settings: the tool (lines by default) and view-projection and view-centering flags that
 * start off.
 */
using AlignmentCreator.Common.Data.Enums;

namespace AlignmentCreator.Common.Modes.DrawingMode.Data.InternalAlignmentDrawer
{
    public class DrawOptions
    {
        public ToolCurveType DrawingTool = ToolCurveType.Lines;
        public bool ProjectCurvesByView = false;
        public bool ViewCentering = false;
    }
}
