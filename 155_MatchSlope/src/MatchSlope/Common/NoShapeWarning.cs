using Autodesk.Revit.UI;
using MatchSlope.Common.MultilangManagerNS;

namespace MatchSlope.Common
{
    /// <summary>
    /// Tells the user that the sources have no faces to match the slabs to.
    /// </summary>
    public class NoShapeWarning
    {
        public void Show()
        {
            TaskDialog.Show(LocalizationHelper.GetText(MultiLangKey.CaptionMatchSlope), LocalizationHelper.GetText(MultiLangKey.MsgNoSuitableFaces));
        }
    }
}
