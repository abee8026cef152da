// Stand-in for the host (Revit API): the user's selection, one per document whichever UIDocument shows it; with no user here, every pick is cancelled as by Esc, but the points a test has queued.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private readonly Document _document;

        public Selection(Document document)
        {
            _document = document;
        }

        public ICollection<ElementId> GetElementIds() => _document.SelectedIds.Where(id => _document.GetElement(id) != null).ToList();

        public IList<Element> PickElementsByRectangle() => throw new Autodesk.Revit.Exceptions.OperationCanceledException();

        public IList<Element> PickElementsByRectangle(string statusPrompt) => PickElementsByRectangle();

        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter) => PickElementsByRectangle();

        public IList<Element> PickElementsByRectangle(ISelectionFilter selectionFilter, string statusPrompt) => PickElementsByRectangle();

        public bool IsValidObject => _document.IsValidObject;

        public Reference PickObject(ObjectType objectType) => throw new Autodesk.Revit.Exceptions.OperationCanceledException();

        public Reference PickObject(ObjectType objectType, string statusPrompt) => PickObject(objectType);

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter) => PickObject(objectType);

        public Reference PickObject(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => PickObject(objectType);

        public IList<Reference> PickObjects(ObjectType objectType) => throw new Autodesk.Revit.Exceptions.OperationCanceledException();

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter) => PickObjects(objectType);

        public IList<Reference> PickObjects(ObjectType objectType, ISelectionFilter selectionFilter, string statusPrompt) => PickObjects(objectType);

        public XYZ PickPoint() => _document.PickedPoints.Count > 0 ? _document.PickedPoints.Dequeue() : throw new Autodesk.Revit.Exceptions.OperationCanceledException();

        public XYZ PickPoint(ObjectSnapTypes snapSettings) => PickPoint();

        public XYZ PickPoint(string statusPrompt) => PickPoint();

        public XYZ PickPoint(ObjectSnapTypes snapSettings, string statusPrompt) => PickPoint();

        public void SetElementIds(ICollection<ElementId> elementIds) => _document.SelectedIds = elementIds.ToList();
    }
}
