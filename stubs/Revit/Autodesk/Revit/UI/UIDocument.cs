// Stand-in for the host (Revit API): a document as the user interface shows it, with its selection and open views.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace Autodesk.Revit.UI
{
    public class UIDocument
    {
        private readonly List<UIView> _openViews = new List<UIView>();
        private UIApplication _application;

        public UIDocument(Document document)
        {
            Document = document;
            Selection = new Selection.Selection(document);
        }

        public View ActiveGraphicalView => Document.ActiveView;

        public View ActiveView
        {
            get => Document.ActiveView;
            set => Document.ActiveView = value;
        }

        /// <summary>The user interface of the host that shows this document.</summary>
        public UIApplication Application => _application ?? (_application = new UIApplication(Document.Application) { ActiveUIDocument = this });

        public Document Document { get; }

        public IList<UIView> GetOpenUIViews()
        {
            if (_openViews.Count == 0 && Document.ActiveView != null)
                _openViews.Add(new UIView(Document.ActiveView.Id));
            return _openViews;
        }

        public bool IsValidObject => Document.IsValidObject;

        /// <summary>The user places instances of the type until Esc; no one places any here, so the placement is cancelled as by Esc.</summary>
        public void PromptForFamilyInstancePlacement(FamilySymbol familySymbol) =>
            throw new Autodesk.Revit.Exceptions.OperationCanceledException("The user aborted the placement.");

        public void RefreshActiveView() { }

        /// <summary>Asks for another active view; with no message loop here, it becomes active at once.</summary>
        public void RequestViewChange(View view) => ActiveView = view;

        public Selection.Selection Selection { get; }

        /// <summary>Zooms the views to the elements: here it records them.</summary>
        public void ShowElements(ICollection<ElementId> elementIds) => ShownElementIds = elementIds.ToList();

        public void ShowElements(ElementId elementId) => ShowElements(new List<ElementId> { elementId });

        /// <summary>Stand-in only: the elements last shown.</summary>
        public IList<ElementId> ShownElementIds { get; private set; } = new List<ElementId>();

        /// <summary>No screen here: the views are drawn when they are next shown.</summary>
        public void UpdateAllOpenViews() { }
    }
}
