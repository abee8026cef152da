// Stand-in for the host (Revit API): an element held in memory by its document, with its parameters.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Element : IDisposable
    {
        private readonly Dictionary<Guid, ExtensibleStorage.Entity> _entities = new Dictionary<Guid, ExtensibleStorage.Entity>();
        private List<GeometryObject> _geometry;
        private readonly List<Parameter> _parameters = new List<Parameter>();

        public Element() { }

        public Element(Document document)
        {
            document.AddElement(this);
        }

        /// <summary>The assembly the element is a member of, or invalid.</summary>
        public ElementId AssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: the geometry the element is made of (none for a plain element).</summary>
        internal virtual IEnumerable<GeometryObject> BuildGeometry() => null;

        /// <summary>An element can be hidden in a view that it is not the view of, if its category can be hidden there.</summary>
        public bool CanBeHidden(View view) => view.Id != Id && (Category == null || view.CanCategoryBeHidden(Category.Id));

        public Category Category { get; set; }

        public ElementId ChangeTypeId(ElementId typeId)
        {
            TypeId = typeId;
            ResetGeometry();
            return Id;
        }

        public ElementId CreatedPhaseId { get; set; } = ElementId.InvalidElementId;

        public bool DeleteEntity(ExtensibleStorage.Schema schema) => _entities.Remove(schema.GUID);

        public ElementId DemolishedPhaseId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Stand-in only: the element this one depends on (a sketch on its floor, an opening on its host).</summary>
        public ElementId DependsOnId { get; set; } = ElementId.InvalidElementId;

        public virtual void Dispose() { }

        public Document Document { get; internal set; }

        /// <summary>Stand-in only: the data of each schema the element holds.</summary>
        internal IEnumerable<ExtensibleStorage.Entity> Entities => _entities.Values;

        /// <summary>Stand-in only: the geometry objects handed to the element (used when its kind builds none of its own).</summary>
        public IList<GeometryObject> Geometry { get; } = new List<GeometryObject>();

        public static ChangeType GetChangeTypeAny() => ChangeType.GetChangeTypeAny();

        public static ChangeType GetChangeTypeElementAddition() => ChangeType.GetChangeTypeElementAddition();

        public static ChangeType GetChangeTypeElementDeletion() => ChangeType.GetChangeTypeElementDeletion();

        public static ChangeType GetChangeTypeGeometry() => ChangeType.GetChangeTypeGeometry();

        public static ChangeType GetChangeTypeParameter(ElementId parameterId) => ChangeType.GetChangeTypeParameter(parameterId);

        /// <summary>The elements of the document that depend on this one, passing the filter (all of them with no filter).</summary>
        public IList<ElementId> GetDependentElements(ElementFilter filter) =>
            Document.Elements.Where(e => e.DependsOnId == Id && (filter == null || filter.PassesFilter(e))).Select(e => e.Id).ToList();

        /// <summary>The element's entity of the schema, or an entity that is not valid when it carries none.</summary>
        public ExtensibleStorage.Entity GetEntity(ExtensibleStorage.Schema schema) => _entities.TryGetValue(schema.GUID, out var entity) ? entity : new ExtensibleStorage.Entity();

        public IList<Guid> GetEntitySchemaGuids() => _entities.Keys.ToList();

        /// <summary>The file the element was loaded from (a CAD link's type); null for an element of no file.</summary>
        public ExternalFileReference GetExternalFileReference() => FileReference;

        /// <summary>Stand-in only: the file the element was loaded from.</summary>
        public ExternalFileReference FileReference { get; set; }

        public GeometryObject GetGeometryObjectFromReference(Reference reference)
        {
            if (reference.GeometryObject != null)
                return reference.GeometryObject;
            var solid = get_Geometry(new Options())?.OfType<Solid>().FirstOrDefault();
            return solid == null || reference.GeometryIndex < 0 ? null : solid.Faces[reference.GeometryIndex];
        }

        public IList<Parameter> GetOrderedParameters() => _parameters.ToList();

        public IList<Parameter> GetParameters(string name) => _parameters.Where(p => p.Definition.Name == name).ToList();

        public ElementId GetTypeId() => TypeId ?? ElementId.InvalidElementId;

        public ElementId GroupId { get; set; } = ElementId.InvalidElementId;

        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;

        public bool IsExternalFileReference() => FileReference != null;

        public bool IsHidden(View view) => view.HiddenElementIds.Contains(Id);

        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;

        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;

        public Location Location { get; set; }

        public Parameter LookupParameter(string name) => WithBoundParameters().FirstOrDefault(p => p.Definition.Name == name);

        public virtual string Name { get; set; } = string.Empty;

        public ElementId OwnerViewId { get; set; } = ElementId.InvalidElementId;

        public ParameterSet Parameters
        {
            get
            {
                var set = new ParameterSet();
                foreach (var parameter in WithBoundParameters())
                    set.Insert(parameter);
                return set;
            }
        }

        public ParameterMap ParametersMap => new ParameterMap(_parameters);

        public bool Pinned { get; set; }

        /// <summary>Stand-in only: the element's geometry is built anew at the next get_Geometry.</summary>
        internal void ResetGeometry() => _geometry = null;

        public void SetEntity(ExtensibleStorage.Entity entity)
        {
            if (!entity.IsValid())
                throw new Autodesk.Revit.Exceptions.ArgumentException("The entity is not valid.");
            _entities[entity.Schema.GUID] = entity;
        }

        public ElementId TypeId { get; set; }

        public string UniqueId { get; internal set; } = Guid.NewGuid().ToString();

        /// <summary>An element drawn in one view only (a filled region, a detail line) is view specific.</summary>
        public bool ViewSpecific => OwnerViewId != null && OwnerViewId != ElementId.InvalidElementId;

        public BoundingBoxXYZ get_BoundingBox(View view)
        {
            var points = get_Geometry(new Options()).SelectMany(GeometryPoints).ToList();
            if (Location is LocationCurve locationCurve)
                points.AddRange(locationCurve.Curve.Tessellate());
            if (Location is LocationPoint locationPoint)
                points.Add(locationPoint.Point);
            if (points.Count == 0)
                return null;
            return new BoundingBoxXYZ
            {
                Min = new XYZ(points.Min(p => p.X), points.Min(p => p.Y), points.Min(p => p.Z)),
                Max = new XYZ(points.Max(p => p.X), points.Max(p => p.Y), points.Max(p => p.Z))
            };
        }

        /// <summary>The element's geometry, built once (until its type or shape changes); a plain element holds what was handed to it.</summary>
        public GeometryElement get_Geometry(Options options)
        {
            if (_geometry == null)
                _geometry = BuildGeometry()?.ToList();
            if (options != null && options.ComputeReferences && (_geometry ?? Geometry).OfType<Solid>().FirstOrDefault() is Solid solid)
                for (int i = 0; i < solid.Faces.Count; i++)
                    solid.Faces[i].Reference = new Reference(this) { GeometryIndex = i };
            return new GeometryElement(_geometry ?? Geometry);
        }

        internal static IEnumerable<XYZ> GeometryPoints(GeometryObject geometry) =>
            geometry is Curve curve ? curve.Tessellate()
            : geometry is Mesh mesh ? mesh.Vertices
            : geometry is Solid solid ? solid.Faces.SelectMany(f => f.Outline)
            : geometry is PolyLine polyLine ? polyLine.GetCoordinates()
            : geometry is Point point ? new[] { point.Coord }
            : geometry is GeometryInstance instance ? instance.GetInstanceGeometry().SelectMany(GeometryPoints)
            : Enumerable.Empty<XYZ>();

        public WorksetId WorksetId { get; set; } = WorksetId.InvalidWorksetId;

        public Parameter get_Parameter(BuiltInParameter parameterId) => _parameters.FirstOrDefault(p => p.Definition is InternalDefinition d && d.BuiltInParameter == parameterId);

        /// <summary>The element's parameter of the shared GUID; one the document binds to the element's category comes with it.</summary>
        public Parameter get_Parameter(Guid guid) => _parameters.FirstOrDefault(p => p.GUID == guid)
            ?? (Document?.ParameterBindings.DefinitionOf(guid) is Definition definition ? get_Parameter(definition) : null);

        /// <summary>The element's parameter of the definition; a definition the document binds to the element's category comes with it, as the host adds a bound parameter to every element of the category.</summary>
        public Parameter get_Parameter(Definition definition)
        {
            var parameter = _parameters.FirstOrDefault(p => p.Definition == definition || definition is ExternalDefinition e && p.GUID == e.GUID && p.GUID != Guid.Empty);
            if (parameter != null || definition == null || Document == null || !Document.ParameterBindings.Binds(definition, this))
                return parameter;
            parameter = AddParameter(new Parameter(definition, BindingMap.StorageTypeOf(definition)));
            if (definition is ExternalDefinition external)
                parameter.GUID = external.GUID;
            return parameter;
        }

        /// <summary>Stand-in only: the element's parameters, with those of the definitions the document binds to its category, as the host adds them to every element of the category.</summary>
        private List<Parameter> WithBoundParameters()
        {
            if (Document != null && Category != null)
                foreach (Definition definition in Document.ParameterBindings.DefinitionsFor(Category.BuiltInCategory))
                    get_Parameter(definition);
            return _parameters;
        }

        /// <summary>Stand-in only: takes the parameters of a definition off this element, as the host does when the definition's binding is removed.</summary>
        internal void RemoveParameters(Definition definition) => _parameters.RemoveAll(p => p.Definition == definition);

        /// <summary>Stand-in only: adds a parameter to this element, as the host does when it loads a family or binds a shared parameter.</summary>
        public Parameter AddParameter(Parameter parameter)
        {
            parameter.Element = this;
            _parameters.Add(parameter);
            return parameter;
        }
    }
}
