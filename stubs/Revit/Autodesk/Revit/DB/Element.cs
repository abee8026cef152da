// Stand-in for the host (Revit API): an element held in memory by its document, with its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element : IDisposable
    {
        private readonly List<Parameter> _parameters = new List<Parameter>();

        public Element() { }

        public Element(Document document)
        {
            document.AddElement(this);
        }

        public Category Category { get; set; }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            TypeId = typeId;
            return Id;
        }

        /// <summary>Stand-in only: the element this one depends on (a sketch on its floor, an opening on its host).</summary>
        public ElementId DependsOnId { get; set; } = ElementId.InvalidElementId;

        public virtual void Dispose() { }

        public Document Document { get; internal set; }

        /// <summary>Stand-in only: the element's geometry objects, which get_Geometry hands out.</summary>
        public IList<GeometryObject> Geometry { get; } = new List<GeometryObject>();

        /// <summary>The elements of the document that depend on this one, passing the filter (all of them with no filter).</summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.Elements.Where(e => e.DependsOnId == Id && (filter == null || filter.PassesFilter(e))).Select(e => e.Id).ToList();

        public GeometryObject GetGeometryObjectFromReference(Reference reference) => reference.GeometryObject;

        public ElementId GetTypeId() => TypeId ?? ElementId.InvalidElementId;

        public IList<Parameter> GetOrderedParameters() => _parameters.ToList();

        public IList<Parameter> GetParameters(string name) => _parameters.Where(p => p.Definition.Name == name).ToList();

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public bool IsHidden(View view) => view.HiddenElementIds.Contains(Id);

        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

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

        public ElementId TypeId { get; set; }

        public string UniqueId { get; internal set; } = Guid.NewGuid().ToString();

        public virtual GeometryElement get_Geometry(Options options) => new GeometryElement(Geometry);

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
