// Stand-in for System.Management under Mono: the objects a query found, and their enumerator.
using System.Collections;

namespace System.Management
{
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly ManagementBaseObject[] _objects;

        internal ManagementObjectCollection(ManagementBaseObject[] objects)
        {
            _objects = objects;
        }

        public void Dispose()
        {
        }

        public ManagementObjectEnumerator GetEnumerator() => new ManagementObjectEnumerator(_objects);

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public class ManagementObjectEnumerator : IEnumerator, IDisposable
        {
            private readonly ManagementBaseObject[] _objects;
            private int _index = -1;

            internal ManagementObjectEnumerator(ManagementBaseObject[] objects)
            {
                _objects = objects;
            }

            public ManagementBaseObject Current => _objects[_index];

            object IEnumerator.Current => Current;

            public void Dispose()
            {
            }

            public bool MoveNext() => ++_index < _objects.Length;

            public void Reset() => _index = -1;
        }
    }
}
