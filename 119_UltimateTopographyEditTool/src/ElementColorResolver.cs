/*
 * Picks a surface colour for a topography element by trying sources in a fixed order and returning
 * the first one that is not null. The order is the view's element override, the view's category
 * override, the material of the type's first layer or of the element, the category's material, and
 * finally a light grey. The category is chosen from the type id: a valid id means Toposolid,
 * otherwise TopographySurface. Each lookup returns null instead of throwing when something is
 * missing, so the chain can fall through to the next level.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using System.Linq;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class ElementColorResolver : IColorResolver
{
    public ElementColorResolver()
    {
    }

    public Color ResolveColor(Document doc, ElementId viewId, ElementId missingRoomCateId, ElementId exBmHostCateId)
    {
        View v = doc.GetElement(viewId) as View;

        //Level 1) View Overrides - Element
        var c = this.GetElementOverrideColor(doc, v, exBmHostCateId);
        if (c != null)
        {
            return c;
        }

        //Level 2) View Overrides - BuiltInCategory
        var c2 = GetCategoryOverrideColor(v, missingRoomCateId);
        if (c2 != null)
        {
            return c2;
        }

        //Level 3) Material - Type or Element
        var c3 = GetMaterialColor(doc, missingRoomCateId, exBmHostCateId);
        if (c3 != null)
        {
            return c3;
        }

        //Level 4) Revit Settings - BuiltInCategory
        var c4 = this.GetCategoryMaterialColor(doc, missingRoomCateId);
        if (c4 != null)
        {
            return c4;
        }

        //Level 5) Hard coding
        return GetDefaultColor();
    }

    /// <summary>
    /// The last resort, reached only when every earlier level returned null.
    /// </summary>
    private Color GetDefaultColor()
    {
        return new Color(240, 240, 240);
    }

    private Color GetCategoryMaterialColor(Document doc, ElementId cateId)
    {
        BuiltInCategory bic = GetCategory(cateId);

        var cate = doc.Settings.Categories.get_Item(bic);

        // Null when the category is absent or has no material assigned.
        return cate?.Material?.Color;
    }

    private Color GetMaterialColor(Document doc, ElementId typeId, ElementId elementId)
    {
        // When the type id is valid, only the type's layers are consulted, even if they yield no
        // colour; the element's material is tried only when the type id is invalid.
        if (!typeId.Equals(ElementId.InvalidElementId))
        {
            return this.GetTypeLayerColor(doc, typeId);
        }

        return this.GetElementMaterialColor(doc, elementId);
    }

    private Color GetTypeLayerColor(Document doc, ElementId buildingCateId)
    {
        // Only ToposolidType ids are handled; any other element, or a missing one, yields null.
        if (!(doc.GetElement(buildingCateId) is ToposolidType toposolidType))
        {
            return null;
        }

        //명시적으로 1개의 레이어만으로 색상을 결정한다.
        CompoundStructureLayer cst = toposolidType.GetCompoundStructure().GetLayers().FirstOrDefault();

        if (cst == null)
        {
            return null;
        }

        // A first layer whose material id does not resolve to a Material yields null.
        if (!(doc.GetElement(cst.MaterialId) is Material materialByLayer))
        {
            return null;
        }

        return materialByLayer.Color;
    }

    private Color GetElementMaterialColor(Document doc, ElementId buildingCateId)
    {
        var elem = doc.GetElement(buildingCateId);
        if (elem == null || !elem.IsValidObject)
        {
            return null;
        }

        // Only TopographySurface elements are read here; any other element kind yields null.
        if (!(elem is TopographySurface))
        {
            return null;
        }

        // A missing parameter falls back to InvalidElementId, which the next check turns into
        // null.
        var paramMatId = elem.get_Parameter(BuiltInParameter.STRUCTURAL_MATERIAL_PARAM)?.AsElementId() ?? ElementId.InvalidElementId;

        if (paramMatId.Equals(ElementId.InvalidElementId))
        {
            return null;
        }

        if (!(doc.GetElement(paramMatId) is Material materialByElement))
        {
            return null;
        }

        return materialByElement.Color;
    }

    private Color GetCategoryOverrideColor(View view, ElementId buildingCateId)
    {
        BuiltInCategory bic = GetCategory(buildingCateId);

        OverrideGraphicSettings ogs = view.GetCategoryOverrides(new ElementId(bic));

        if (ogs == null)
        {
            return null;
        }

        // An override whose surface foreground pattern is hidden counts as no override, so
        // resolution moves on to the next level.
        if (!ogs.IsSurfaceForegroundPatternVisible)
        {
            return null;
        }

        Color c = ogs.SurfaceForegroundPatternColor;
        // An unset override colour reports itself as invalid and also falls through.
        if (!c.IsValid)
        {
            return null;
        }

        return c;
    }

    private BuiltInCategory GetCategory(ElementId elementId)
    {
        // Example: a valid id gives OST_Toposolid, and InvalidElementId gives
        // OST_TopographySurface.
        if (!elementId.Equals(ElementId.InvalidElementId))
        {
            return BuiltInCategory.OST_Toposolid;
        }

        return BuiltInCategory.OST_TopographySurface;
    }

    private Color GetElementOverrideColor(Document doc, View view, ElementId buildingCateId)
    {
        var elem = doc.GetElement(buildingCateId);
        // A missing or stale element skips the element overrides entirely, before the view is
        // queried.
        if (elem == null || !elem.IsValidObject)
        {
            return null;
        }

        OverrideGraphicSettings ogs = view.GetElementOverrides(buildingCateId);

        if (ogs == null)
        {
            return null;
        }

        if (!ogs.IsSurfaceForegroundPatternVisible)
        {
            return null;
        }

        Color pColor = ogs.SurfaceForegroundPatternColor;
        if (!pColor.IsValid)
        {
            return null;
        }

        return pColor;
    }
}
