// Stand-in for the host (Revit API): a set of connectors.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ConnectorSet : IEnumerable<Connector>
    {
        private readonly List<Connector> _connectors = new List<Connector>();

        public IEnumerator<Connector> GetEnumerator() => _connectors.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Insert(Connector item) => _connectors.Add(item);

        public bool IsEmpty => _connectors.Count == 0;

        public int Size => _connectors.Count;
    }
}
