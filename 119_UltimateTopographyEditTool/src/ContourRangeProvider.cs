/*
 * Reads a toposolid type's contour settings and turns each visible contour item into a
 * ToleranceSet with its start, stop and step values, its line style kind and its subcategory. Two
 * contour API members are reached by reflection by name. When either one is absent at runtime,
 * items count as visible and as Bounded.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using UltimateTopographyEditTool.Entities.CommonToolsNS;
using UltimateTopographyEditTool.Entities.TopoStyleNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ContourRangeProvider : IPointRangeProvider
{
    public IList<ToleranceSet> GetPointRange(Document doc, ElementId topoTypeId ,int vertScale, int horScale)
    {

        var res = new List<ToleranceSet>();
        var topoType = doc.GetElement(topoTypeId) as ToposolidType;
        // An id that is not a ToposolidType gives an empty list rather than null, so callers can
        // iterate the result directly.
        if (topoType == null)
            return new List<ToleranceSet>();
        var contourSetting = topoType.GetContourSetting();
        foreach (var item in contourSetting.GetContourSettingItems())
        {
            if (GetIfItsVisible(contourSetting, item))
            {
                var boundedType = GetBoundedType(item);
                // The subcategory id's raw number is cast as is, so it matches a defined
                // BuiltInCategory member only when the id is a built-in one.
                var cat = (BuiltInCategory)item.SubCategoryId.Value;
                var thickness = Category.GetCategory(doc, item.SubCategoryId)?.LineColor;
                var tr = new ToleranceSet(item.Start, item.Stop, item.Step, boundedType, cat);
                res.Add(tr);
            }

        }
        return res;

    }
    UltimateTopographyEditTool.Common.EnumsNS.IsogypsType GetBoundedType(ContourSettingItem a)
    {

        // When the property is absent, every item is reported as Bounded. Otherwise its value,
        // read as an int, maps 0 to Single, 1 to Unbounded, 2 to Bounded, and any other number to
        // Single.
        var pi = typeof(ContourSettingItem).GetProperty("ContourLineStyleType", System.Reflection.BindingFlags.Public| System.Reflection.BindingFlags.Instance);
        if (pi == null)
            return UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Bounded;
        var typNum = (int)pi.GetValue(a);
        switch (typNum)
        {
            case 0 :
                return UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Single;
            case 1:
                return UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Unbounded;
            case 2:
                return UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Bounded;
            default:
                return UltimateTopographyEditTool.Common.EnumsNS.IsogypsType.Single;
        }
    }
    bool GetIfItsVisible(ContourSetting a, ContourSettingItem item)
    {
        // The method is invoked with the item as its only argument. When it cannot be found, every
        // item counts as visible.
        var anMtd = typeof(ContourSetting).GetMethod("GetVisibilityAtScale", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
        if (anMtd == null)
            return true;
        return (bool)anMtd.Invoke(a, new object[] { item  });
    }
}
