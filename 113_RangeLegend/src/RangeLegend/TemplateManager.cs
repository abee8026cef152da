using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ColorAnalyseCommonSchemas.PublicClassesNS.DefaultTemplateManagerPublicNS;

namespace RangeLegend {
    /// <summary>
    /// The view template the legend's temporary 3D views take: the colour analysis's default
    /// template (shading without details), imported into the active document. The import is
    /// deleted again once no view uses it.
    /// </summary>
    internal static class TemplateManager {
        private static Document _document;
        private static ElementId _templateId = ElementId.InvalidElementId;

        /// <summary>
        /// Runs inside an open transaction: importing the template copies it into the document.
        /// </summary>
        public static void SetRangeTemplate(UIApplication uiApp) {
            _document = uiApp.ActiveUIDocument.Document;
            _templateId = new DefaultTemplateManagerPublic().GetDefaultTemplateId(uiApp) ?? ElementId.InvalidElementId;
        }

        public static ElementId GetWithoutDetailsTemplate() {
            return _templateId;
        }

        public static void DeleteNotUsedViewTemplates() {
            if (_document == null || _templateId.Equals(ElementId.InvalidElementId) || _document.GetElement(_templateId) == null) {
                return;
            }
            bool isUsed = new FilteredElementCollector(_document).OfClass(typeof(View)).Cast<View>()
                .Any(v => v.ViewTemplateId.Equals(_templateId));
            if (!isUsed) {
                _document.Delete(_templateId);
            }
        }
    }
}
