using Autodesk.Revit.DB;

namespace RampArrow
{
    /// <summary>
    /// What the settings window's Apply calls (by reflection): the ramp arrows of the document take
    /// the new settings.
    /// </summary>
    public class CreateLines
    {
        public void UpdateRampArrow(Document doc, string lineType, double arrowSize, double arrowAngle,
            bool showArrowsBeforeLanding, bool extentionToBoundary, bool combineMultipleArrows)
        {
            new RampArrowCommand().ModifyAll(doc, new ArrowInfo(lineType, arrowSize, arrowAngle,
                showArrowsBeforeLanding, extentionToBoundary, combineMultipleArrows));
        }
    }
}
