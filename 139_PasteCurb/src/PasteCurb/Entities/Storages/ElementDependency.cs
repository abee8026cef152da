using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace PasteCurb.Entities.Storages
{
    /// <summary>
    /// Ties an opening to the curb it was cut for.
    /// </summary>
    public static class ElementDependency
    {
        /// <summary>
        /// The opening keeps the curb in its link storage, so that it is found and removed when the curb goes.
        /// </summary>
        public static void DependsOn(this Element dependent, Element host)
        {
            RailingToOpeningIdentityStorageV2.LinkElements(dependent, new List<Element> { host });
        }
    }
}
