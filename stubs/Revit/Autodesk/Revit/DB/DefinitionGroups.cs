// Stand-in for the host (Revit API): the groups of a shared parameter file.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
namespace Autodesk.Revit.DB
{
    public class DefinitionGroups : IEnumerable<DefinitionGroup>
    {
        private readonly List<DefinitionGroup> _items = new List<DefinitionGroup>();
        public DefinitionGroup Create(string name)
        {
            if (_items.Any(g => g.Name == name))
                throw new Autodesk.Revit.Exceptions.ArgumentException("A group with this name already exists.");
            var group = new DefinitionGroup(name);
            _items.Add(group);
            return group;
        }
        public IEnumerator<DefinitionGroup> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>The group of the name; null when the file has none.</summary>
        public DefinitionGroup this[string name] => _items.FirstOrDefault(g => g.Name == name);
    }
}
