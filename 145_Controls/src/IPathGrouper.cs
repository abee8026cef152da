using System.Collections.Generic;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Each inner list is one group of items.
/// </summary>
internal interface IPathGrouper
{
    IList<List<ElementInfo>> GroupPaths(IList<ElementInfo> items);
}
