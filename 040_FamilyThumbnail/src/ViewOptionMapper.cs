/*
 * Maps tree items and the view option enums in this code onto Revit view settings. The three Get
 * methods choose the ByFamily, ByType or Various member from the runtime type of a tree item. The
 * extension methods turn a chosen display style or detail level into the matching Revit enum
 * value, with a fallback when there is no direct match.
 */
using FamilyThumbnail.UI.ImageCreation.ViewModel.Enums;
using FamilyThumbnail.UI.ImageCreation.ViewModel.FamilyModels;

internal static class ViewOptionMapper
{
    public static ViewProjection GetViewProjection(AbstractTreeItem item)
    {
        // A FamilyModel gives ByFamily, a FamilySymbolModel gives ByType, and any other item,
        // including null, gives Various; the other two Get methods use the same pattern.
        return item is FamilyModel ? ViewProjection.ByFamily :
            item is FamilySymbolModel ? ViewProjection.ByType : ViewProjection.Various; 
    }

    public static DisplayStyleX GetDisplayStyle(AbstractTreeItem item)
    {
        return item is FamilyModel ? DisplayStyleX.ByFamily :
            item is FamilySymbolModel ? DisplayStyleX.ByType : DisplayStyleX.Various;
    }

    public static ViewDetailLevelX GetDetailLevel(AbstractTreeItem item)
    {
        return item is FamilyModel ? ViewDetailLevelX.ByFamily :
            item is FamilySymbolModel ? ViewDetailLevelX.ByType : ViewDetailLevelX.Various;
    }

    public static Autodesk.Revit.DB.DisplayStyle ToRevitDisplayStyle(
        this DisplayStyleX displayStyle)
    {
        switch (displayStyle)
        {
            case DisplayStyleX.Wireframe:
                return Autodesk.Revit.DB.DisplayStyle.Wireframe;
            case DisplayStyleX.HLR:
                return Autodesk.Revit.DB.DisplayStyle.HLR;
            case DisplayStyleX.Shading:
                return Autodesk.Revit.DB.DisplayStyle.Shading;
            case DisplayStyleX.ShadingWithEdges:
                return Autodesk.Revit.DB.DisplayStyle.ShadingWithEdges;
            case DisplayStyleX.Rendering:
                return Autodesk.Revit.DB.DisplayStyle.Rendering;
            case DisplayStyleX.Realistic:
                return Autodesk.Revit.DB.DisplayStyle.Realistic;
            case DisplayStyleX.FlatColors:
                return Autodesk.Revit.DB.DisplayStyle.FlatColors;
            case DisplayStyleX.RealisticWithEdges:
                return Autodesk.Revit.DB.DisplayStyle.RealisticWithEdges;
            case DisplayStyleX.Textures:
                // Textures is used only when the running Revit year is 2024 or later; earlier
                // years get Shading instead.
                var hasTextures = RevitContext.GetRevitYear() >= 2024;
                return hasTextures ? Autodesk.Revit.DB.DisplayStyle.Textures : Autodesk.Revit.DB.DisplayStyle.Shading;
            // Any other value, such as ByFamily, ByType or Various, maps to Shading.
            default:
                return Autodesk.Revit.DB.DisplayStyle.Shading;
        }
    }

    public static Autodesk.Revit.DB.ViewDetailLevel ToRevitDetailLevel(
        this ViewDetailLevelX displayStyle)
    {
        switch (displayStyle)
        {
            case ViewDetailLevelX.Coarse:
                return Autodesk.Revit.DB.ViewDetailLevel.Coarse;
            case ViewDetailLevelX.Medium:
                return Autodesk.Revit.DB.ViewDetailLevel.Medium;
            case ViewDetailLevelX.Fine:
                return Autodesk.Revit.DB.ViewDetailLevel.Fine;
            // Values with no Revit counterpart, including ByFamily, ByType and Various, become
            // Undefined.
            default:
                return Autodesk.Revit.DB.ViewDetailLevel.Undefined;
        }
    }
}
