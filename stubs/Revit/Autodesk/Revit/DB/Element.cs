// Stand-in for the host (Revit API): an element held in memory by its document, with its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element : IDisposable
    {
        private readonly Dictionary<Guid, Autodesk.Revit.DB.ExtensibleStorage.Entity> _entities = new Dictionary<Guid, Autodesk.Revit.DB.ExtensibleStorage.Entity>();
        private List<GeometryObject> _geometry;
        private readonly List<Parameter> _parameters = new List<Parameter>();

        public Element() { }

        public Element(Document document)
        {
            document.AddElement(this);
        }

        /// <summary>Stand-in only: the geometry the element is made of (none for a plain element).</summary>
        internal virtual IEnumerable<GeometryObject> BuildGeometry() => null;
        public Category Category { get; set; }
        public void ChangeTypeId(ElementId typeId)
        {
            TypeId = typeId;
            _geometry = null;
        }

        public virtual void Dispose() { }

        public Document Document { get; internal set; }

        public ICollection<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.Elements.Where(e => e is Opening o && o.Host == this).Where(e => filter == null || filter.PassesFilter(e)).Select(e => e.Id).ToList();
        public Autodesk.Revit.DB.ExtensibleStorage.Entity GetEntity(Autodesk.Revit.DB.ExtensibleStorage.Schema schema) =>
            _entities.TryGetValue(schema.GUID, out var entity) ? entity : new Autodesk.Revit.DB.ExtensibleStorage.Entity();
        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            var solid = get_Geometry(new Options())?.OfType<Solid>().FirstOrDefault();
            return solid == null || reference.GeometryIndex < 0 ? null : solid.Faces[reference.GeometryIndex];
        }
        public ElementId GetTypeId() => TypeId ?? ElementId.InvalidElementId;

        public IList<Parameter> GetOrderedParameters() => _parameters.ToList();

        public IList<Parameter> GetParameters(string name) => _parameters.Where(p => p.Definition.Name == name).ToList();

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;

        public Location Location { get; set; }

        public Parameter LookupParameter(string name) => _parameters.FirstOrDefault(p => p.Definition.Name == name);

        public virtual string Name { get; set; } = string.Empty;

        public ParameterSet Parameters
        {
            get
            {
                var set = new ParameterSet();
                foreach (var parameter in _parameters)
                    set.Insert(parameter);
                return set;
            }
        }

        public bool Pinned { get; set; }
        public void SetEntity(Autodesk.Revit.DB.ExtensibleStorage.Entity entity) => _entities[entity.Schema.GUID] = entity;

        public ElementId TypeId { get; set; }

        public string UniqueId { get; internal set; } = Guid.NewGuid().ToString();

        public BoundingBoxXYZ get_BoundingBox(View view) => (get_Geometry(new Options())?.OfType<Solid>().FirstOrDefault())?.GetBoundingBox();
        public GeometryElement get_Geometry(Options options)
        {
            if (_geometry == null)
                _geometry = BuildGeometry()?.ToList();
            return _geometry == null ? null : new GeometryElement(_geometry);
        }
        public Parameter get_Parameter(BuiltInParameter parameterId) => _parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId);

        public Parameter get_Parameter(Guid guid) => _parameters.FirstOrDefault(p => p.GUID == guid);

        /// <summary>Stand-in only: adds a parameter to this element, as the host does when it loads a family or binds a shared parameter.</summary>
        public Parameter AddParameter(Parameter parameter)
        {
            parameter.Element = this;
            _parameters.Add(parameter);
            return parameter;
        }
    }
}
