/*
 * Declares a manager started from a UIApplication that exposes preview Curves and two read-only
 * properties, a bool flag and a PostAction value.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.SplitLineNS.SplitLinePreviewManagerNS
{
    interface ISplitLinePreviewManager
    {
        void Start(UIApplication uiApplication);
        IList<Curve> GetPreviewCurves();
        bool IsInsertWithSavedPostAction { get; }
        PostAction SavedPostAction { get; }
    }
}
