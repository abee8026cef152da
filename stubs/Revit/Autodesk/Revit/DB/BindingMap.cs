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
    }
}
