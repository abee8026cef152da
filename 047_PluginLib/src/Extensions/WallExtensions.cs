/*
 * Turns off automatic joining at both ends, indices 0 and 1, of every wall in a list of elements,
 * and skips elements that are not walls.
 */
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.Linq;

namespace PluginLib.Extensions
{
    public static class WallExtensions
    {
        public static void DisallowWallJoins(this List<Element> createdElements)
        {
            var transformedWall = createdElements.OfType<Wall>().ToList();
            foreach (var wall in transformedWall)
            {
                WallUtils.DisallowWallJoinAtEnd(wall, 0);
                WallUtils.DisallowWallJoinAtEnd(wall, 1);
            }
        }
    }
}
