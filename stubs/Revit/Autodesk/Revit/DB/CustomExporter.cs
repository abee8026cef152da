// Stand-in for the host (Revit API): walks what a view shows, handing each element to the context: the document's elements that the view does not hide (a plan or other 2D view: its own elements and the model's), and inside each link instance the linked model's elements.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class CustomExporter
    {
        private readonly Document _document;
        private readonly IExportContext _context;

        public CustomExporter(Document document, IExportContext context)
        {
            _document = document;
            _context = context;
        }

        public void Export(View view)
        {
            if (!_context.Start())
                return;
            _context.OnViewBegin(new ViewNode());
            foreach (var element in _document.Elements.Where(e => IsShown(e, view)).ToList())
                ExportElement(element.Id);
            _context.OnViewEnd(view.Id);
            _context.Finish();
        }

        private void ExportElement(ElementId id)
        {
            if (_context is IExportContext2D context2D)
            {
                if (context2D.OnElementBegin2D(new ElementNode(id)) == RenderNodeAction.Proceed)
                    ExportLink(id);
                context2D.OnElementEnd2D(new ElementNode(id));
                return;
            }
            if (_context.OnElementBegin(id) == RenderNodeAction.Proceed)
                ExportLink(id);
            _context.OnElementEnd(id);
        }

        private void ExportLink(ElementId id)
        {
            if (!(_document.GetElement(id) is RevitLinkInstance link) || link.GetLinkDocument() == null)
                return;
            var node = new LinkNode(link.GetLinkDocument());
            if (_context.OnLinkBegin(node) == RenderNodeAction.Proceed)
                foreach (var element in link.GetLinkDocument().Elements.Where(e => !(e is View) && e.OwnerViewId == ElementId.InvalidElementId).ToList())
                {
                    _context.OnElementBegin(element.Id);
                    _context.OnElementEnd(element.Id);
                }
            _context.OnLinkEnd(node);
        }

        private static bool IsShown(Element element, View view) =>
            !(element is View) && !element.IsHidden(view) && (element.OwnerViewId == ElementId.InvalidElementId || element.OwnerViewId == view.Id);
    }
}
