// Stand-in for the host (Revit API): the parameter bindings of a document; binding a shared definition adds its SharedParameterElement.
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class BindingMap
    {
        private readonly Document _document;
        private readonly Dictionary<Definition, Binding> _bindings = new Dictionary<Definition, Binding>();
        public BindingMap(Document document)
        {
            _document = document;
        }
        /// <summary>Stand-in only: the bound definitions whose bindings name a category.</summary>
        public IList<Definition> DefinitionsFor(BuiltInCategory category) =>
            _bindings.Where(b => b.Value is ElementBinding e && e.Categories.Any(c => c.BuiltInCategory == category)).Select(b => b.Key).ToList();
        /// <summary>Stand-in only: whether the definition is bound to the element's category: a type binding to its types, an instance binding to the rest.</summary>
        internal bool Binds(Definition definition, Element element) =>
            _bindings.TryGetValue(definition, out var binding) && binding is ElementBinding e && (binding is TypeBinding) == (element is ElementType)
            && element.Category != null && e.Categories.Any(c => c.BuiltInCategory == element.Category.BuiltInCategory);

        /// <summary>Stand-in only: the bound shared definition of the GUID, or null.</summary>
        internal Definition DefinitionOf(System.Guid guid) => _bindings.Keys.OfType<ExternalDefinition>().FirstOrDefault(d => d.GUID == guid);

        /// <summary>Walks the bound definitions and their bindings.</summary>
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(_bindings.ToList());

        /// <summary>Binds the definition in the default parameter group.</summary>
        public bool Insert(Definition definition, Binding binding) => Insert(definition, binding, new ForgeTypeId());

        /// <summary>The group as the hosts before group ids name it.</summary>
        public bool Insert(Definition definition, Binding binding, BuiltInParameterGroup parameterGroup) => Insert(definition, binding, new ForgeTypeId(parameterGroup.ToString()));

        public bool Insert(Definition definition, Binding binding, ForgeTypeId groupTypeId)
        {
            if (!_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (definition == null || _bindings.ContainsKey(definition))
                return false;
            _bindings[definition] = binding;
            if (definition is ExternalDefinition external && !_document.Elements.OfType<SharedParameterElement>().Any(s => s.GuidValue == external.GUID))
                _document.AddElement(new SharedParameterElement(external));
            return true;
        }

        /// <summary>The definition's binding, or null where it is not bound.</summary>
        public Binding get_Item(Definition definition) => definition != null && _bindings.TryGetValue(definition, out var binding) ? binding : null;

        /// <summary>The group as the hosts before group ids name it.</summary>
        public bool ReInsert(Definition definition, Binding binding, BuiltInParameterGroup parameterGroup) => ReInsert(definition, binding);

        /// <summary>Binds the definition anew (its categories replaced), binding it if it was not bound.</summary>
        public bool ReInsert(Definition definition, Binding binding)
        {
            if (!_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (definition == null)
                return false;
            if (!_bindings.ContainsKey(definition))
                return Insert(definition, binding);
            _bindings[definition] = binding;
            return true;
        }

        /// <summary>Removes the definition's binding; the elements lose its parameter.</summary>
        public bool Remove(Definition definition)
        {
            if (!_document.IsModifiable)
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The document is not in a transaction.");
            if (definition == null || !_bindings.Remove(definition))
                return false;
            foreach (var element in _document.Elements)
                element.RemoveParameters(definition);
            return true;
        }

        public int Size => _bindings.Count;

        /// <summary>Stand-in only: how a parameter of the definition stores its value: yes/no as an integer, text as a string, the rest as a number.</summary>
        internal static StorageType StorageTypeOf(Definition definition)
        {
            var dataType = definition.GetDataType();
            return dataType.Equals(SpecTypeId.String.Text) || dataType.Equals(SpecTypeId.String.MultilineText) ? StorageType.String
                : dataType.Equals(SpecTypeId.Boolean.YesNo) ? StorageType.Integer
                : StorageType.Double;
        }
    }
}
