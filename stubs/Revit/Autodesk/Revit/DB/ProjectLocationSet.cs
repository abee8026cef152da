// Stand-in for the host (Revit API): the project locations of a document.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class ProjectLocationSet : IEnumerable
    {
        private readonly List<ProjectLocation> _locations;

        public ProjectLocationSet(IEnumerable<ProjectLocation> locations)
        {
            _locations = new List<ProjectLocation>(locations);
        }

        public IEnumerator GetEnumerator() => _locations.GetEnumerator();

        public int Size => _locations.Count;
    }
}
