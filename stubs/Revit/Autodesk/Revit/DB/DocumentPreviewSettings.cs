// Stand-in for the host (Revit API): which view a document's preview image is taken from.
namespace Autodesk.Revit.DB
{
    public class DocumentPreviewSettings
    {
        public ElementId PreviewViewId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: whether the preview is to be made again from its view on the next save.</summary>
        public bool IsViewUpdateForced { get; private set; }

        public void ForceViewUpdate(bool forceViewUpdate) => IsViewUpdateForced = forceViewUpdate;
    }
}
