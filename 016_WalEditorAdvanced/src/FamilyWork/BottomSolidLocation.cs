using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;
using WalEditorAdvanced.StorageWork;

namespace WalEditorAdvanced.FamilyWork
{
    /// <summary>
    /// The bottom side: the wall's BottomInstanceId field and the bottom solids of each wall set.
    /// </summary>
    public class BottomSolidLocation : ISolidLocation
    {
        public string Name => "Bottom";

        public bool IsTop => false;

        public string InstanceId => SFN.Wll.BottomInstanceId;

        /// <summary>
        /// Each wall set with only its bottom solids; the top list is left empty.
        /// </summary>
        public List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> GetList(
            List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> lst)
        {
            return lst.Select(x => (x.wall, new List<Solid>(), GetSolids(x))).ToList();
        }

        public bool HasSolids(List<(Wall wall, List<Solid> solidTop, List<Solid> solidBot)> lst)
        {
            return lst.Any(x => GetSolids(x).Count > 0);
        }

        public List<Solid> GetSolids((Wall wall, List<Solid> solidTop, List<Solid> solidBot) wallset)
        {
            return wallset.solidBot ?? new List<Solid>();
        }
    }
}
