// Stand-in for the host (Revit API): the repeated balusters of a railing type.
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Architecture
{
    public class BalusterPattern
    {
        private readonly List<BalusterInfo> _balusters = new List<BalusterInfo>();

        /// <summary>Stand-in only: adds a baluster to the pattern.</summary>
        public void AddBaluster(BalusterInfo baluster) => _balusters.Add(baluster);

        /// <summary>Stand-in only: a copy, for a duplicated type.</summary>
        internal BalusterPattern Copy()
        {
            var copy = new BalusterPattern();
            copy._balusters.AddRange(_balusters.Select(b => new BalusterInfo { BalusterFamilyId = b.BalusterFamilyId }));
            return copy;
        }

        public BalusterInfo GetBaluster(int index) => _balusters[index];

        public int GetBalusterCount() => _balusters.Count;

        public void RemoveBaluster(int index) => _balusters.RemoveAt(index);
    }
}
