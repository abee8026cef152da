// Stand-in for the host (Revit API): an element held in memory by its document, with its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element : IDisposable
    {
        private readonly Dictionary<Guid, ExtensibleStorage.Entity> _entities = new Dictionary<Guid, ExtensibleStorage.Entity>();
        private readonly List<Parameter> _parameters = new List<Parameter>();

        public Element() { }

        public Element(Document document)
        {
            document.AddElement(this);
        }

        /// <summary>Stand-in only: the box the element's geometry takes up in the model, or null when it has none.</summary>
        public BoundingBoxXYZ BoundingBox { get; set; }

        public Category Category { get; set; }

        public bool DeleteEntity(ExtensibleStorage.Schema schema) => _entities.Remove(schema.GUID);

        public virtual void Dispose() { }

        public Document Document { get; internal set; }

        public ElementId GetTypeId() => TypeId ?? ElementId.InvalidElementId;

        /// <summary>The element's entity of the schema, or an entity that is not valid when it carries none.</summary>
        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema) => _entities.TryGetValue(schema.GUID, out var entity) ? entity : new ExtensibleStorage.Entity();

        public IList<Guid> GetEntitySchemaGuids() => _entities.Keys.ToList();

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

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            if (!entity.IsValid())
                throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            _entities[entity.Schema.GUID] = entity;
        }

        public ElementId TypeId { get; set; }

        public string UniqueId { get; internal set; } = Guid.NewGuid().ToString();

        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;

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
