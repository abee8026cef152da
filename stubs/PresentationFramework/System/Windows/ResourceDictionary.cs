// Stand-in for WPF's PresentationFramework under Mono: a dictionary of resources; its markup (Source) loads nothing, so it holds what code puts in it.
using System.Collections.Generic;

namespace System.Windows
{
    public class ResourceDictionary
    {
        private readonly Dictionary<object, object> _resources = new Dictionary<object, object>();

        public Uri Source { get; set; }

        public object this[object key]
        {
            get => _resources.TryGetValue(key, out object value) ? value : null;
            set => _resources[key] = value;
        }
    }
}
