using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.StartModeNS.PointsSelectorNS.MoveByArrowDirectionDefinerNS
{
    /// <summary>
    /// An arrow moves along the active view's screen axes: up and down along its up direction,
    /// left and right along its right direction.
    /// </summary>
    internal class MoveByArrowDirectionDefiner : IMoveByArrowDirectionDefiner
    {
        public XYZ GetDirection(Arrows arrow, View activeView)
        {
            switch (arrow)
            {
                case Arrows.Up:
                    return activeView.UpDirection;
                case Arrows.Down:
                    return activeView.UpDirection.Negate();
                case Arrows.Right:
                    return activeView.RightDirection;
                default:
                    return activeView.RightDirection.Negate();
            }
        }
    }
}
