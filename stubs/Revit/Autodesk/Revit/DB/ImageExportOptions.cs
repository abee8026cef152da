// Stand-in for the host (Revit API): how views are exported as pictures.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ImageExportOptions
    {
        private IList<ElementId> _viewsAndSheets = new List<ElementId>();

        public ExportRange ExportRange { get; set; }

        public string FilePath { get; set; }

        public FitDirectionType FitDirection { get; set; }

        public ImageFileType HLRandWFViewsFileType { get; set; }

        public ImageResolution ImageResolution { get; set; }

        public int PixelSize { get; set; } = 512;

        public void SetViewsAndSheets(IList<ElementId> viewsAndSheets) => _viewsAndSheets = viewsAndSheets;

        public string ViewName { get; set; }

        public ZoomFitType ZoomType { get; set; }
    }
}
