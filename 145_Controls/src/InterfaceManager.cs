/*
 * Controls how the tool's elements look in the currently allowed open views. Init gathers the
 * state that every later call reads: the view list, a tuple of colour settings, a map from inner
 * line style to graphics style, and the selection line style. Most methods then loop over
 * allowedOpenedViews. For each view they read the element's existing OverrideGraphicSettings,
 * change a few properties and write the settings back, so other overrides are kept. Hiding and
 * unhiding go to viewToInfluenceIdentifier instead. Init must run before any other method, because
 * allowedOpenedViews and innerLinesStyleMapping are null until then.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.BsplineAnalyserNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.InterfaceManagerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.ComplexLineSelectorNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.ConstantLevelTransformerNS;
using UltimateTopographyEditTool.Entities.MainPropertiesNS.JustSettingsNS;
using UltimateTopographyEditTool.ExternalDependencies.GeomUtils.RevitGeomUtils;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed partial class InterfaceManager : IInterfaceManager
{
    private readonly IViewElementCopier viewToInfluenceIdentifier;
    private UIDocument UIDoc;
    private Document Doc;
    private IList<View> allowedOpenedViews;
    (Autodesk.Revit.DB.Color highlightColor, Autodesk.Revit.DB.Color iniCutLinesColor, bool doShowForMainCurveProjections) pvnSettingDataContainer;
    /// <summary>
    /// SetLineStyle indexes this map directly, so a line style with no entry throws
    /// KeyNotFoundException.
    /// </summary>
    private Dictionary<InnerLineStyle, ElementId> innerLinesStyleMapping;
    private ElementId selectionLineStyleId;

    public InterfaceManager(IViewElementCopier viewToInfluenceIdentifier)
    {
        this.viewToInfluenceIdentifier = viewToInfluenceIdentifier;
    }

    public void Init(UIApplication uiApp, ElementId elementId)
    {
        ApplyOverride(uiApp);
        allowedOpenedViews = GetAllowedOpenedViews();
        pvnSettingDataContainer = GetSettingDataContainer();
        innerLinesStyleMapping = GetInnerLinesStyleMapping();
        selectionLineStyleId = GetSelectionLineStyleId();
        // A null id skips the visibility step, but the remaining Init state is still prepared.
        if (elementId != null)
        {
            viewToInfluenceIdentifier.ApplyVisibility(Doc, allowedOpenedViews, ApplyOverride(), elementId);
        }
    }

    public void SetLineStyle(IList<Curve> curves, InnerLineStyle lineStyle)
    {
        // The lookup happens before the loop, so a missing style throws even when the curve list
        // is empty.
        ElementId styleId = innerLinesStyleMapping[lineStyle];
        foreach (Curve curve in curves)
        {
            curve.SetGraphicsStyleId(styleId);
        }
    }

    public void SetLineStyle(Curve curve, InnerLineStyle lineStyle)
    {
        SetLineStyle(new List<Curve>() { curve }, lineStyle);
    }

    /// <summary>
    /// Views where AreGraphicsOverridesAllowed is false are skipped silently. Because the existing
    /// overrides are read first and written back, overrides this method does not touch are kept.
    /// </summary>
    public void SetHighlightingSettings(ElementId elementId)
    {
        foreach (View view in allowedOpenedViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                OverrideGraphicSettings settings = view.GetElementOverrides(elementId);
                ApplyOverride(settings);
                view.SetElementOverrides(elementId, settings);
            }
        }
    }

    public void SetTopoPointsHighlightingSettings(ElementId elementId)
    {
        foreach (View view in allowedOpenedViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                OverrideGraphicSettings settings = view.GetElementOverrides(elementId);
                ApplyOverride(settings);
                // Halftone is forced off after ApplyOverride, so this setting wins over anything
                // ApplyOverride set on it.
                settings.SetHalftone(false);
                view.SetElementOverrides(elementId, settings);
            }
        }
    }

    public void ClearHighlightSettings(ElementId elementId)
    {
        foreach (View view in allowedOpenedViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                // Writing a fresh OverrideGraphicSettings drops every override on the element in
                // that view, not only the highlighting.
                view.SetElementOverrides(elementId, new OverrideGraphicSettings());
            }
        }
    }

    public void SetPreHighlightOverrides(ElementId elementId)
    {
        foreach (View view in allowedOpenedViews)
        {
            SetPreHighlightInView(view, elementId);
        }
    }

    public void SetIniTopoSettings(ElementId elementId)
    {
        // An invalid id returns early, before any view is touched.
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        foreach (View view in allowedOpenedViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                OverrideGraphicSettings settings = view.GetElementOverrides(elementId);
                settings.SetSurfaceTransparency(60);
                view.SetElementOverrides(elementId, settings);
            }
        }
    }

    public void SetSettingsForWorkPlane(ElementId elementId, View view)
    {
        if (!view.AreGraphicsOverridesAllowed())
        {
            return;
        }
        OverrideGraphicSettings settings = view.GetElementOverrides(elementId);
        // A surface transparency of 100 makes the surfaces fully see-through, while the projection
        // lines take iniCutLinesColor from the tuple read in Init. Only the single view passed in
        // is changed.
        settings.SetSurfaceTransparency(100);
        settings.SetProjectionLineColor(pvnSettingDataContainer.iniCutLinesColor);
        view.SetElementOverrides(elementId, settings);
    }

    public void RemoveHalfTone(ElementId elementId)
    {
        foreach (View view in allowedOpenedViews)
        {
            ClearHalftoneInView(view, elementId);
        }
    }

    public void HideElementOnAllOpenedViews(Element element)
    {
        foreach (View view in allowedOpenedViews)
        {
            HideElementInView(view, element);
        }
    }

    public void SetHalftone(ElementId elementId)
    {
        foreach (View view in allowedOpenedViews)
        {
            HideElementInView(view, elementId);
        }
    }

    /// <summary>
    /// Calls ApplyOverride once per view and id pair. For example, 3 views and 4 ids give 12 calls,
    /// and an empty id list makes no calls.
    /// </summary>
    public void SetTransparancy(IList<ElementId> elementIds)
    {
        foreach (View view in allowedOpenedViews)
        {
            foreach (ElementId elementId in elementIds)
            {
                ApplyOverride(view, elementId);
            }
        }
    }

    public Autodesk.Revit.DB.Color GetHighlightColor()
    {
        return pvnSettingDataContainer.highlightColor;
    }

    /// <summary>
    /// Changes only the stored colour. Overrides that were already applied stay as they are until a
    /// highlighting method runs again.
    /// </summary>
    public void SetHighlightColor(Autodesk.Revit.DB.Color color)
    {
        pvnSettingDataContainer.highlightColor = color;
    }

    public void UnHideCategory(ElementId categoryId)
    {
        if (categoryId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        // The category id's numeric Value is cast straight to BuiltInCategory, which matches for
        // built-in category ids.
        BuiltInCategory category = (BuiltInCategory)categoryId.Value;
        viewToInfluenceIdentifier.ApplyVisibility(category);
    }

    public void UnHideElement(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        viewToInfluenceIdentifier.ApplyVisibility(elementId);
    }

    public void HideElement(ElementId elementId)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        viewToInfluenceIdentifier.RemoveFromViews(elementId);
    }

    public void SetOvverridesForTransparentSolid(Element element)
    {
        foreach (View view in allowedOpenedViews)
        {
            if (view.AreGraphicsOverridesAllowed())
            {
                ApplyOverride(view, element);
            }
        }
    }

    public void SetProjectLineThicknessOverride(DirectShape directShape, int lineWeight)
    {
        foreach (View view in allowedOpenedViews)
        {
            ApplyOverride(view, directShape, lineWeight);
        }
    }

    /// <summary>
    /// An invalid id returns early. Otherwise the id and the view are handed to ApplyVisibility
    /// together.
    /// </summary>
    public void HideOnEachViewExcept(ElementId elementId, View view)
    {
        if (elementId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        viewToInfluenceIdentifier.ApplyVisibility(elementId, view);
    }

    /// <summary>
    /// Immutable record of a style's name, colour, element id and weight. Its constructor is
    /// private, so only InterfaceManager can create one, and only the name is exposed.
    /// </summary>
    private sealed class HighlightStyle
    {
        private readonly string name;
        private readonly Autodesk.Revit.DB.Color color;
        private readonly ElementId elementId;
        private readonly int weight;

        private HighlightStyle(string name, Autodesk.Revit.DB.Color color, ElementId elementId, int weight)
        {
            this.name = name;
            this.color = color;
            this.elementId = elementId;
            this.weight = weight;
        }

        public string Name
        {
            get
            {
                return name;
            }
        }
    }
}
