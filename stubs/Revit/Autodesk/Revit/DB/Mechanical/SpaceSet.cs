// Stand-in for the host (Revit API): the spaces of a zone.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Mechanical
{
    public class SpaceSet : IEnumerable
    {
        private readonly List<Space> _spaces = new List<Space>();

        public void Insert(Space space) => _spaces.Add(space);

        public IEnumerator GetEnumerator() => _spaces.GetEnumerator();
    }
}
