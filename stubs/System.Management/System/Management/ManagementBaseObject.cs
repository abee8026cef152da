// Stand-in for System.Management under Mono: a management object, holding its properties by name.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public object this[string propertyName] => _properties[propertyName];
    }
}
