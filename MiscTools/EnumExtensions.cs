using System.Collections.Generic;

namespace MiscTools
{
    // The maker's small helpers (namespace MiscTools): comparing an enum value with another.
    public static class EnumExtensions
    {
        /// <summary>Whether the value is the given one.</summary>
        public static bool IsThe<T>(this T value, T other) where T : struct => EqualityComparer<T>.Default.Equals(value, other);
    }
}
