// Stand-in for the host (Revit API): whether a wall end joins the walls it meets.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public static class WallUtils
    {
        private static readonly HashSet<(Wall, int)> Disallowed = new HashSet<(Wall, int)>();

        public static void AllowWallJoinAtEnd(Wall wall, int end) => Disallowed.Remove((wall, end));

        public static void DisallowWallJoinAtEnd(Wall wall, int end) => Disallowed.Add((wall, end));

        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end) => !Disallowed.Contains((wall, end));
    }
}
