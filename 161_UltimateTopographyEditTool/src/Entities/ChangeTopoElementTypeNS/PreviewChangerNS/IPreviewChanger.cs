/*
 * Declares Init with a Document, and Change, which takes the current TopoElemType.
 */
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.ChangeTopoElementTypeNS.PreviewChangerNS
{
    internal interface IPreviewChanger
    {
        void Init(Document doc);
        void Change(TopoElemType currentType);
    }
}
