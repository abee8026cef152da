using System.Collections.Generic;
using System.Linq;

namespace PlantMixParameterSettings.Common
{
    /// <summary>
    /// Checks of lists that may be null.
    /// </summary>
    public static class Lists
    {
        public static bool IsAny<T>(IEnumerable<T> list)
        {
            return list != null && list.Any();
        }

        public static bool CheckExistList<T>(IEnumerable<T> list)
        {
            return IsAny(list);
        }
    }
}
