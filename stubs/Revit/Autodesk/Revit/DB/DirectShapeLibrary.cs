// Stand-in for the host (Revit API): a document's library of named direct shape definitions.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Autodesk.Revit.DB
{
    public class DirectShapeLibrary
    {
        private static readonly ConditionalWeakTable<Document, DirectShapeLibrary> Libraries = new ConditionalWeakTable<Document, DirectShapeLibrary>();

        private readonly Dictionary<string, IList<GeometryObject>> _definitions = new Dictionary<string, IList<GeometryObject>>();

        public bool Contains(string id) => _definitions.ContainsKey(id);

        public static DirectShapeLibrary GetDirectShapeLibrary(Document document) => Libraries.GetValue(document, d => new DirectShapeLibrary());
    }
}
