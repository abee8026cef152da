// Stand-in for the host (Revit API): an element held in memory by its document, with its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element : IDisposable
    {
        private List<GeometryObject> _geometry = new List<GeometryObject>();
        private readonly Dictionary<Guid, Autodesk.Revit.DB.ExtensibleStorage.Entity> _entities = new Dictionary<Guid, Autodesk.Revit.DB.ExtensibleStorage.Entity>();
        private readonly List<Parameter> _parameters = new List<Parameter>();

        public Element() { }

        public Element(Document document)
        {
            document.AddElement(this);
        }

        public Category Category { get; set; }

        public virtual void Dispose() { }

        public bool DeleteEntity(Autodesk.Revit.DB.ExtensibleStorage.Schema schema) => _entities.Remove(schema.GUID);

        public Document Document { get; internal set; }

        public static ChangeType GetChangeTypeAny() => new ChangeType("Any");

        public static ChangeType GetChangeTypeElementAddition() => new ChangeType("ElementAddition");

        public static ChangeType GetChangeTypeElementDeletion() => new ChangeType("ElementDeletion");

        public static ChangeType GetChangeTypeGeometry() => new ChangeType("Geometry");

        public static ChangeType GetChangeTypeParameter(ElementId parameterId) => new ChangeType("Parameter:" + parameterId);

        public Autodesk.Revit.DB.ExtensibleStorage.Entity GetEntity(Autodesk.Revit.DB.ExtensibleStorage.Schema schema) => schema != null && _entities.TryGetValue(schema.GUID, out var entity) ? entity.Copy() : new Autodesk.Revit.DB.ExtensibleStorage.Entity();

        public IList<Guid> GetEntitySchemaGuids() => _entities.Keys.ToList();

        public virtual GeometryElement get_Geometry(Options options) => new GeometryElement(_geometry);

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

        /// <summary>Stand-in only: the geometry that get_Geometry hands out.</summary>
        public void SetGeometry(IEnumerable<GeometryObject> geometry) => _geometry = geometry.ToList();

        public void SetEntity(Autodesk.Revit.DB.ExtensibleStorage.Entity entity)
        {
            if (!entity.IsValid())
                throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            _entities[entity.Schema.GUID] = entity.Copy();
        }

        public ElementId TypeId { get; set; }

        public string UniqueId { get; internal set; } = Guid.NewGuid().ToString();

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
