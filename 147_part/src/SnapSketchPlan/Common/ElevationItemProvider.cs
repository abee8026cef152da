using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace SnapSketchPlan.Common
{
    /// <summary>
    /// Offers the four absolute bases, then the document's levels from the lowest up.
    /// </summary>
    internal sealed class ElevationItemProvider : IElevationItemProvider
    {
        private List<ElevationOption> _items = new List<ElevationOption>();

        public void Load(Document doc)
        {
            var items = new List<ElevationOption>
            {
                new ElevationOption(doc, ElevationType.ProjectBasePoint),
                new ElevationOption(doc, ElevationType.SurveyPoint),
                new ElevationOption(doc, ElevationType.InternalOrigin),
                new ElevationOption(doc, ElevationType.Relative)
            };

            items.AddRange(new FilteredElementCollector(doc)
                .OfClass(typeof(Level))
                .Cast<Level>()
                .OrderBy(level => level.ProjectElevation)
                .Select(level => new ElevationOption(level)));

            _items = items;
        }

        public IEnumerable<ElevationOption> Get()
        {
            return _items;
        }
    }
}
