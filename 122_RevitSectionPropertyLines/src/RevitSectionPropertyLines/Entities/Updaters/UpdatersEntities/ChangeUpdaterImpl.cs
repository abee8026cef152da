using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Updaters.UpdatersEntities
{
    public partial class PropertyLineChangeUpdater
    {
        private sealed partial class ChangeUpdaterImpl
        {
            /// <summary>
            /// The changed elements that are property lines.
            /// </summary>
            private IList<Element> GetPropertyLines(UpdaterData data)
            {
                return data.GetModifiedElementIds()
                    .Select(doc.GetElement)
                    .Where(e => e != null && elementFilter.PassesFilter(e))
                    .ToList();
            }
        }
    }
}
