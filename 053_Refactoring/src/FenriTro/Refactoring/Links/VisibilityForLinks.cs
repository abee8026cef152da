/*
 * Builds the list of category name strings for the link visibility options that are switched on,
 * in a fixed order from toposurface to hardscapes.
 */
using System.Collections.Generic;
using FilledRegionMy_2024;
namespace FenriTro.Refactoring.Links
{
    public class VisibilityForLinks
    {
        public List<string> VisibilityCategories;
        public VisibilityForLinks(bool isToposurface, bool isToposolid, bool isFloor, bool isRoof, bool isStairsRamp, bool isRoads, bool isHardscapes)
        {
            VisibilityCategories = new List<string>();
            if (isToposurface)
            {
                VisibilityCategories.Add(ParamStrings_2024.ToposurfaceEa);
            }
            if (isToposolid)
            {
                VisibilityCategories.Add(ParamStrings_2024.ToposolidEa);
            }
            if (isFloor)
            {
                VisibilityCategories.Add(ParamStrings_2024.FloorEa);
            }
            if (isRoof)
            {
                VisibilityCategories.Add(ParamStrings_2024.RoofEa);
            }
            // One flag covers both stairs and ramps, so it adds two entries. With every flag on,
            // the list holds eight strings.
            if (isStairsRamp)
            {
                VisibilityCategories.Add(ParamStrings_2024.StairsEa);
                VisibilityCategories.Add(ParamStrings_2024.RampEa);
            }
            if (isRoads)
            {
                VisibilityCategories.Add(ParamStrings_2024.RoadsEa);
            }
            if (isHardscapes)
            {
                VisibilityCategories.Add(ParamStrings_2024.HardscapesEa);
            }
        }
    }
}
