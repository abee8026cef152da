/*
 * Keeps an ordered list of PairSolid items and flattens it, so GetSolids gives two solids per
 * pair, top then bottom, and its length is twice Count.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace WalEditorAdvancedData
{
    internal class LstPairSolid
    {
        public List<PairSolid> pairSolids = new();

        public void Add(PairSolid pair)
        {
            pairSolids.Add(pair);
        }

        public List<Solid> GetSolids()
        {
            return pairSolids
                .SelectMany(x => x.GetSolids())
                .ToList();
        }
        public int Count
        {
            get { return pairSolids.Count; }
        }
    }
}
