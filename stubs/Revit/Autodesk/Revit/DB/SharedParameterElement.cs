// Stand-in for the host (Revit API): the element that holds a shared parameter in a document.
using System;
namespace Autodesk.Revit.DB
{
    public class SharedParameterElement : ParameterElement
    {
        private readonly ExternalDefinition _definition;
        public SharedParameterElement(ExternalDefinition definition)
        {
            _definition = definition;
            Name = definition.Name;
        }
        public Guid GuidValue => _definition.GUID;

        public static SharedParameterElement Lookup(Document document, Guid guid) =>
            System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.OfType<SharedParameterElement>(document.Elements), p => p.GuidValue == guid);
    }
}
