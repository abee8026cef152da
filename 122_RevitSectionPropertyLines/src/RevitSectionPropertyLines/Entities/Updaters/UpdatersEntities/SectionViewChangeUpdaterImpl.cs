using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace RevitSectionPropertyLines.Entities.Updaters.UpdatersEntities
{
    public partial class SectionViewChangeUpdater
    {
        private sealed partial class SectionViewChangeUpdaterImpl
        {
            /// <summary>
            /// The changed elements that are section views.
            /// </summary>
            private IList<View> GetUpdatedSectionViews(UpdaterData data)
            {
                return data.GetModifiedElementIds()
                    .Select(doc.GetElement)
                    .OfType<ViewSection>()
                    .Cast<View>()
                    .ToList();
            }
        }
    }
}
