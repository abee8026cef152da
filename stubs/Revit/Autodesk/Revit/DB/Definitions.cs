// Stand-in for the host (Revit API): the definitions of a shared parameter group.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class Definitions : IEnumerable<Definition>
    {
        private readonly List<Definition> _items = new List<Definition>();
        public Definition Create(ExternalDefinitionCreationOptions options)
        {
            if (_items.Any(d => d.Name == options.Name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A definition with this name already exists.");
            var definition = new ExternalDefinition(options);
            _items.Add(definition);
            return definition;
        }
        public IEnumerator<Definition> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
