// Stand-in for the host (Revit API): a list of elements that can be combined into one geometry.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class CombinableElementArray
    {
        private readonly List<CombinableElement> _items = new List<CombinableElement>();

        public void Append(CombinableElement item) => _items.Add(item);
    }
}
