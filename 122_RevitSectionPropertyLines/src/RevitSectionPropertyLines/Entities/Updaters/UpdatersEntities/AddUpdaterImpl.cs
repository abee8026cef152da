using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Updaters.UpdatersEntities
{
    public partial class PropertyLineAddUpdater
    {
        private sealed partial class AddUpdaterImpl
        {
            /// <summary>
            /// The added elements that are property lines.
            /// </summary>
            private IList<Element> GetPropertyLines(UpdaterData data)
            {
                return data.GetAddedElementIds()
                    .Select(doc.GetElement)
                    .Where(e => e != null && elementFilter.PassesFilter(e))
                    .ToList();
            }
        }
    }
}
