/*
 * Gives a plan, ceiling plan, area plan or 3D view its own view template derived from a default
 * template, unless the view already has shaded display and a neutral sun setup. UpdateView checks
 * these in order: view type, that display state, a stored or freshly computed on/off decision, and
 * a valid default template id from the resolver. Any failed check leaves the view unchanged.
 * Otherwise it detaches the current template, shows the Site category and applies the default
 * template. It then switches to shading, saves the view as a new uniquely named template and
 * assigns it, releases three visibility parameters from template control and deletes the default
 * template. Each step edits the document, so the caller must hold an open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

internal sealed class ViewTemplateCreator : IViewUpdater
{
    private readonly IEnvironmentHolder _displayStyleStorageManger;
    private readonly IFeatureToggle _checker;
    private readonly IDefaultTemplateResolver _templateGenerator;
    private Document _doc;
    private UIApplication _uiApp;

    /// <summary>
    /// Only these view types are processed; sections, elevations and others return at once.
    /// </summary>
    private IList<ViewType> _allowedViewTypes = new List<ViewType>()
    {
        ViewType.AreaPlan,
        ViewType.CeilingPlan,
        ViewType.FloorPlan,
        ViewType.ThreeD,
    };

    public ViewTemplateCreator(
        IEnvironmentHolder displayStyleStorageManger,
        IFeatureToggle checker,
        IDefaultTemplateResolver templateGenerator)
    {
        _displayStyleStorageManger = displayStyleStorageManger;
        _checker = checker;
        _templateGenerator = templateGenerator;
    }

    public void UpdateView(UIApplication app, View candidate)
    {
        _doc = candidate.Document;
        _uiApp = app;

        if (!_allowedViewTypes.Contains(candidate.ViewType))
        {
            return;
        }

        var isIdeal = CheckViewIsIdeal(candidate);
        if (isIdeal)
        {
            return;
        }

        var checkNet = CheckNetEnabled();
        if (!checkNet)
        {
            return;
        }

        var defaultTemplateId = GetDefaultTemplateId();
        if (defaultTemplateId.Equals(ElementId.InvalidElementId))
        {
            return;
        }
        // The template is detached first so the Site category can be unhidden on the view itself.
        candidate.ViewTemplateId = ElementId.InvalidElementId;

        var hidableCategory = new ElementId(BuiltInCategory.OST_Site);
        if (candidate.GetCategoryHidden(hidableCategory) && candidate.CanCategoryBeHidden(hidableCategory))
        {
            candidate.SetCategoryHidden(hidableCategory, false);
        }
        _doc.Regenerate();
        candidate.ViewTemplateId = defaultTemplateId;
        // Regenerated again so the applied template's settings take effect before the view is
        // copied into a new template.
        _doc.Regenerate();

        candidate.DisplayStyle = DisplayStyle.Shading;

        var generatedName = CreateTemplateName(candidate);

        // The new template copies the view's current settings, including the Shading style set
        // just above.
        var brandNewTemplate = candidate.CreateViewTemplate();
        brandNewTemplate.Name = generatedName;
        candidate.ViewTemplateId = brandNewTemplate.Id;

        // These three parameters stay outside template control, so views using the template keep
        // their own model display and visibility/graphics settings.
        TurnOffCategories_v2(brandNewTemplate);

        // The default template is deleted only after the view has been moved onto the new
        // template.
        _doc.Delete(defaultTemplateId);
    }
    private void TurnOffCategories_v2(View view)
    {
        var uncontrolledParameterIds = new List<BuiltInParameter>()
            {
                BuiltInParameter.GRAPHIC_DISPLAY_OPTIONS_MODEL,
                BuiltInParameter.VIS_GRAPHICS_MODEL,
                BuiltInParameter.VIS_GRAPHICS_ANNOTATION,
            }
            .Select(x => new ElementId(x))
            .ToList();
        view.SetNonControlledTemplateParameterIds(uncontrolledParameterIds);
    }

    private ElementId GetDefaultTemplateId()
    {
        return _templateGenerator.ResolveDefaultTemplateId(_uiApp);
    }

    private string CreateTemplateName(View candidate)
    {
        var hidden = new List<string>()
        {
            "(3D",
            " - ",
            " - вид",
            " - может",
            " - ищет",
            " - где",
            " - его",
            " - сшитые",
            " - чор",
            " - как",
            "бы"
        };
        // The suffix is appended, and then the listed substrings are removed from the whole name.
        var generatedName = candidate.Name + " - вид от которого пльются слёзы";

        // Replacements run in list order, each removing every occurrence of its substring.
        foreach (var toHide in hidden)
        {
            generatedName = generatedName.Replace(toHide, string.Empty);
        }

        // Names of all views, templates included, are collected to test for clashes.
        var access = new FilteredElementCollector(_doc)
            .OfClass(typeof(View))
            .ToElements()
            .Select(x => x.Name)
            .ToList();

        if (!access.Contains(generatedName))
        {
            return generatedName;
        }

        // A clash gets a numeric suffix: if "A" and "A_0" both exist, "A_1" is returned.
        return Enumerable.Range(0, int.MaxValue)
            .Select(index => CreateTemplateName(index, generatedName))
            .FirstOrDefault(name => !access.Contains(name));
    }
    private string CreateTemplateName(int index, string name)
    {
        return string.Format("{0}_{1}", name, index);
    }
    private bool CheckViewIsIdeal(View candidate)
    {
        // A view counts as ideal only with Shading style and the neutral sun state checked below.
        return candidate.DisplayStyle.Equals(DisplayStyle.Shading)
            && CheckCameraAndSunSettings(candidate);
    }

    private bool CheckCameraAndSunSettings(View view)
    {
        var sunAndShadow = view.SunAndShadowSettings;

        // Azimuth and altitude within 0.00001 of zero count as zero.
        if (Math.Abs(sunAndShadow.Azimuth) < 0.00001
            && Math.Abs(sunAndShadow.Altitude) < 0.00001)
        {
            // The view also needs Lighting sun type, sun settings relative to the view, zero
            // sunlight and shadow intensity, and no ground plane level.
            if (sunAndShadow.SunAndShadowType.Equals(SunAndShadowType.Lighting)
                && sunAndShadow.RelativeToView
                && view.SunlightIntensity == 0
                && view.SunAndShadowSettings.RelativeToView
                && view.ShadowIntensity == 0
                && sunAndShadow.GroundPlaneLevelId.Equals(ElementId.InvalidElementId))
            {
                return true;
            }
        }

        return false;
    }

    private Boolean CheckNetEnabled()
    {
        var storageValue = _displayStyleStorageManger.GetDecision();
        // NotInit triggers a fresh check, while True and False are cached answers; any other value
        // throws.
        switch (storageValue)
        {
            case TemplateDecision.NotInit:
                return CheckOptionEnabled();
            case TemplateDecision.True:
                return true;
            case TemplateDecision.False:
                return false;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private Boolean CheckOptionEnabled()
    {
        // The answer comes from the application-based check, but it is stored only when the
        // parameterless check is true; otherwise it is recomputed on every call.
        var displayStyleExists = _checker.IsEnabled(_uiApp);
        if (_checker.IsEnabled())
        {
            var storageValue = displayStyleExists
                ? TemplateDecision.True
                : TemplateDecision.False;
            _displayStyleStorageManger.SetDecision(storageValue);
        }
        return displayStyleExists;
    }
}
