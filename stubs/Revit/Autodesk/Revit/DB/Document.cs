// Stand-in for the host (Revit API): a document that holds its elements in memory; ids are handed out in order.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;

namespace Autodesk.Revit.DB
{
    public class Document : IDisposable
    {
        private readonly SortedDictionary<long, Element> _elements = new SortedDictionary<long, Element>();
        private long _nextId = 1;

        public Document() : this(new Application()) { }

        public Document(Application application)
        {
            Application = application;
        }

        public View ActiveView { get; set; }

        /// <summary>Stand-in only: puts an element into the document and hands it the next id, as the host's Create methods do.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            if (element.Document == this)
                return element;
            element.Document = this;
            element.Id = new ElementId(_nextId++);
            _elements[element.Id.Value] = element;
            return element;
        }

        public Application Application { get; }

        public bool Close(bool saveModified)
        {
            IsClosed = true;
            return true;
        }

        public DetailCurveArray ConvertModelToDetailCurves(View view, ModelCurveArray modelCurves)
        {
            var result = new DetailCurveArray();
            foreach (var modelCurve in modelCurves)
            {
                Delete(modelCurve.Id);
                result.Append(AddElement(new DetailCurve { GeometryCurve = modelCurve.GeometryCurve, OwnerView = view, Location = new LocationCurve(modelCurve.GeometryCurve) }));
            }
            return result;
        }

        public Autodesk.Revit.Creation.Document Create => new Autodesk.Revit.Creation.Document(this);

        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var deleted = new List<ElementId>();
            if (_elements.TryGetValue(elementId.Value, out var element))
            {
                _elements.Remove(elementId.Value);
                element.Document = null;
                deleted.Add(elementId);
            }
            return deleted;
        }

        public ICollection<ElementId> Delete(ICollection<ElementId> elementIds) => elementIds.ToList().SelectMany(Delete).ToList();

        public void Dispose() { }

        /// <summary>Stand-in only: every element the document holds, in id order.</summary>
        public IEnumerable<Element> Elements => _elements.Values;

        public Document EditFamily(Family loadedFamily)
        {
            if (IsFamilyDocument || loadedFamily == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The family cannot be edited from this document.");
            return new Document(Application) { IsFamilyDocument = true, OwnerFamily = new Family { Name = loadedFamily.Name }, Title = loadedFamily.Name };
        }

        public void EraseSchemaAndAllEntities(Autodesk.Revit.DB.ExtensibleStorage.Schema schema)
        {
            foreach (var element in _elements.Values)
                element.DeleteEntity(schema);
        }

        public Element GetElement(ElementId id) => id != null && _elements.TryGetValue(id.Value, out var element) ? element : null;

        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public Element GetElement(string uniqueId) => _elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);

        public bool IsClosed { get; private set; }

        public bool IsFamilyDocument { get; set; }

        public bool IsModifiable => OpenTransaction != null;

        public bool IsModified { get; internal set; }

        public bool IsReadOnly { get; set; }

        public bool IsValidObject => !IsClosed;

        public bool IsWorkshared { get; set; }

        internal Transaction OpenTransaction { get; set; }

        public Family OwnerFamily { get; set; }

        public string PathName { get; set; } = string.Empty;

        public ProjectInfo ProjectInformation => _elements.Values.OfType<ProjectInfo>().FirstOrDefault() ?? AddElement(new ProjectInfo());

        public void Regenerate() { }

        internal void Restore(IDictionary<long, Element> snapshot)
        {
            foreach (var element in _elements.Values.Where(e => !snapshot.ContainsKey(e.Id.Value)))
                element.Document = null;
            _elements.Clear();
            foreach (var pair in snapshot)
            {
                pair.Value.Document = this;
                _elements[pair.Key] = pair.Value;
            }
        }

        internal IDictionary<long, Element> Snapshot() => new Dictionary<long, Element>(_elements);

        public string Title { get; set; } = "Project1";
    }
}
