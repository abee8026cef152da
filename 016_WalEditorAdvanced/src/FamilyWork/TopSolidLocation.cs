using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.StorageWork;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// The top side: the wall's TopInstanceId field and the top solids of each wall set.
    /// </summary>
    public class TopSolidLocation : ISolidLocation
    {
        public string Name => "Top";

        public bool IsTop => true;

        public string InstanceId => SFN.Wll.TopInstanceId;

        /// <summary>
        /// Each wall set with only its top solids; the bottom list is left empty.
        /// </summary>
        public List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> GetList(
            List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> lst)
        {
            return lst.Select(x => (x.wall, GetSolids(x), new List<Solid>())).ToList();
        }

        public bool HasSolids(List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> lst)
        {
            return lst.Any(x => GetSolids(x).Count > 0);
        }

        public List<Solid> GetSolids((Wall wall, List<Solid> solidTop, List<Solid> solidBot) wallset)
        {
            return wallset.solidTop ?? new List<Solid>();
        }
    }
}
