/*
 * Lets the user choose floor hole profiles interactively. One path asks for points until a point
 * lands inside a profile. The other draws a temporary highlight element for each profile and lets
 * the user pick several of them. It then asks for cap settings in a dialog and rolls back the
 * whole transaction group, so the material and highlight elements do not stay in the model. Only
 * the profiles and settings are returned. GetAllOpenViews reads the uidoc field set on that second
 * path, so the visualization helpers must run after it is assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using static NordeZa.InterfaceTools.HighlightTools;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using RevitFloorHoleCaps.Entities;
using RevitFloorHoleCaps.Entities.ExtensibleStorage.SettingsStorage;
using RevitFloorHoleCaps.Entities.Geometry;
using RevitFloorHoleCaps.Entities.Holes.Profiles;
using RevitFloorHoleCaps.Entities.Holes.Visualization;
using RevitFloorHoleCaps.Entities.Interface;
using RevitFloorHoleCaps.Entities.MultilangManagerNS;
using RevitFloorHoleCaps.Entities.Selection;
using RevitFloorHoleCaps.Entities.Transactions;
using RevitFloorHoleCaps.Utils.Extensions;

namespace RevitFloorHoleCaps; // the floor hole caps' own classes: other parts hold global classes of the same names

internal sealed class HoleProfileSelector : IFloorHoleProfileSelector
{
    private readonly IFloorHolesProfilesFactory floorHolesProfilesFactory;
    private readonly IPointInPolygon pointInPolygon;
    private readonly ISelectionFiltersFactory selectionFiltersFactory;
    private readonly IHoleProfileVisualizationElementFactory holeProfileVisualizationElementFactory;
    private readonly ITransactionFactory transactionFactory;
    /// <summary>
    /// Assigned only by the three-argument Select, and dereferenced by GetAllOpenViews.
    /// </summary>
    private UIDocument uidoc;
    private readonly IOptionsDialog optionsDialog;
    private readonly ISettingsStorage settingsStorage;
    private readonly ITextTranslator multilang;

    public HoleProfileSelector(
        IFloorHolesProfilesFactory floorHolesProfilesFactory,
        IPointInPolygon pointInPolygon,
        ISelectionFiltersFactory selectionFiltersFactory,
        IHoleProfileVisualizationElementFactory holeProfileVisualizationElementFactory,
        ITransactionFactory transactionFactory,
        IOptionsDialog optionsDialog, ISettingsStorage settingsStorage, ITextTranslator multilang)
    {
        this.floorHolesProfilesFactory = floorHolesProfilesFactory;
        this.pointInPolygon = pointInPolygon;
        this.selectionFiltersFactory = selectionFiltersFactory;
        this.holeProfileVisualizationElementFactory = holeProfileVisualizationElementFactory;
        this.transactionFactory = transactionFactory;
        this.optionsDialog = optionsDialog;
        this.settingsStorage = settingsStorage;
        this.multilang = multilang;
    }

    public IHoleProfile Select(UIDocument uidoc, IFloor floor)
    {
        var existingProfiles = floorHolesProfilesFactory.FindHoleProfiles(floor);
        if (existingProfiles.IsEmpty())
        {
            return null;
        }
        // Points outside every profile are ignored and the user is asked again. Only a cancel,
        // seen as a null point, ends the loop without a profile.
        while (true)
        {
            var userPickedPoint = SelectPointOnFloor(uidoc);
            if (userPickedPoint is null)
            {
                return null;
            }

            // When profiles overlap, the first one in the factory's order wins.
            var suitableProfile = existingProfiles.FirstOrDefault(profile => IsInside(profile, userPickedPoint));
            if (suitableProfile != null)
            {
                return suitableProfile;
            }
        }
    }

    public (List<IHoleProfile>, FloorHoleCapsSettings) Select(UIDocument uidoc, IFloor floor, ElementId floorCenter)
    {
        this.uidoc = uidoc;

        var existingProfiles = floorHolesProfilesFactory.FindHoleProfiles(floor);
        if (existingProfiles.IsEmpty())
        {
            return (new List<IHoleProfile>(), null);
        }

        var document = uidoc.Document;
        FloorHoleCapsSettings settings = null;
        // Everything created below lives inside this group, and RollBack undoes it on every exit
        // path, including a cancelled dialog.
        using (var transactionGroup = transactionFactory.StartTransactionGroup(document, "ФОРБЛОКИ"))
        {
            var previewMaterial = CreateMaterial(document);
            var holeVisualizationOptions = new HoleProfileVisualizationCreationOptions(document, floor.GetBoundingBox(), previewMaterial.Id);
            var visualizations = CreateProfileVisualization(existingProfiles, holeVisualizationOptions);

            // Each picked reference is resolved to its element, and that element's Id is looked up
            // in the map built by CreateProfileVisualization, which turns highlight picks back
            // into source profiles. A cancelled pick gives an empty list, so the dialog is skipped
            // and no profiles are returned, with null settings.
            var updatedProfiles = SelectFloorHoles(uidoc, visualizations.Keys)
                .Select(document.GetElement)
                .Select(visualization => visualizations[visualization.Id])
                .ToList();

            if (CollectionChecks.HasItems(updatedProfiles))
            {
                var currentSettings = settingsStorage.GetSettings(document);
                optionsDialog.Create(document, floor, currentSettings);
                var dialogResult = optionsDialog.ShowDialog(uidoc.Application);
                // The dialog result is compared to false and to true separately. False cancels
                // everything, true reads the settings, and any other result keeps the picked
                // profiles with settings still null.
                if (dialogResult == false)
                {
                    transactionGroup.RollBack();
                    return (new List<IHoleProfile>(), null);
                }

                if (dialogResult == true)
                {
                    settings = optionsDialog.GetSettings();
                }
            }

            // The group is rolled back on success as well. The returned profile objects came from
            // the factory before the group started, so nothing created inside the group is needed
            // afterwards.
            transactionGroup.RollBack();
            return (updatedProfiles, settings);
        }
    }

    /// <summary>
    /// Создать визуализацию контуров проёмов (возвращается Dictionary ElementId визуализации - исходный профиль)
    /// </summary>
    private IDictionary<ElementId, IHoleProfile> CreateProfileVisualization(
        IEnumerable<IHoleProfile> holeProfiles,
        HoleProfileVisualizationCreationOptions options)
    {
        // Keys are the highlight element ids, so that picked elements can be mapped back to
        // profiles. Add throws if the factory returns the same id twice.
        var result = new Dictionary<ElementId, IHoleProfile>();
        var views = GetAllOpenViews();
        // Committed so that the highlight elements exist for the pick that follows; the enclosing
        // group still undoes them later.
        using (var transaction = transactionFactory.StartTransaction(options.SourceDocument, "ФОРБЛОКИ (подсветка)", false))
        {
            foreach (var holeProfile in holeProfiles)
            {
                var holeVisualizationId = holeProfileVisualizationElementFactory.CreateVisualization(holeProfile, options);
                result.Add(holeVisualizationId, holeProfile);
                HideVisualizationInAllView(views, holeVisualizationId);
            }

            transaction.Commit();
        }

        return result;
    }

    private void HideVisualizationInAllView(List<View> views, ElementId holeVisualizationId)
    {
        views.ForEach(view => view.HideElements(new List<ElementId> { holeVisualizationId }));
    }

    private bool IsInside(IHoleProfile profile, XYZ inputPoint)
    {
        // The picked point is moved to the profile's elevation so that the polygon test works in
        // the profile's own plane; X and Y are kept.
        var profilePoint = new XYZ(inputPoint.X, inputPoint.Y, profile.Elevation);

        var isPointInProfileRectangle = IsPointInRectangle(profile.Profile, profilePoint);
        // A point counts as inside only when it is within the outer boundary and the IsEmpty check
        // over the openings also holds.
        var isPointInOpenings = profile.Openings.IsEmpty(hole => IsPointInRectangle(hole, profilePoint));
        return isPointInProfileRectangle && isPointInOpenings;
    }

    /// <summary>
    /// Проверка на вхождение XYZ внутрь <see cref="Curve"/>
    /// </summary>
    private bool IsPointInRectangle(CurveArray rectangle, XYZ profilePoint)
    {
        var curvesList = rectangle.Cast<Curve>().ToList();
        return pointInPolygon.IsInside(profilePoint, curvesList);
    }

    private XYZ SelectPointOnFloor(UIDocument uidoc)
    {
        try
        {
            return uidoc.Selection.PickPoint(ObjectSnapTypes.None, multilang.Translate2(MultiLangKey.FilterSelectHoleText));
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            // Esc or cancel raises this exception, which is turned into null so that Select stops
            // asking.
            return null;
        }
    }

    private IEnumerable<Reference> SelectFloorHoles(UIDocument uidocSelector, IEnumerable<ElementId> openings)
    {
        var visibilityFilter = selectionFiltersFactory.CreateSelectionFilterForPredefinedElements(openings);
        try
        {
            var boxSecletion = uidocSelector.Selection.PickObjects(ObjectType.Element, visibilityFilter);
            return boxSecletion;
        }
        catch (Autodesk.Revit.Exceptions.OperationCanceledException)
        {
            // A cancelled multi-pick returns no references instead of letting the exception
            // propagate.
            return Enumerable.Empty<Reference>();
        }
    }

    /// <summary>
    /// Создать новый Material
    /// </summary>
    private Material CreateMaterial(Document doc)
    {
        Material mat;
        using (var trans = transactionFactory.StartTransaction(doc, "creating tested_Material", false))
        {
            // Material.Create needs a name not already used in the document, hence the search for
            // a free suffix.
            var name = GetNameMaterial(doc);
            var id = Material.Create(doc, name);
            mat = doc.GetElement(id) as Material;

            var existingFilledRegionSolidTypes = new FilteredElementCollector(doc)
                .OfClass(typeof(FillPatternElement))
                .Cast<FillPatternElement>();

            // The first fill pattern with a solid fill is used. If none exists, the foreground
            // pattern is set to InvalidElementId.
            var solidPatternElement = existingFilledRegionSolidTypes.FirstOrDefault(type => type.GetFillPattern().IsSolidFill);
            var SurfacePatternId = solidPatternElement == null ?
                ElementId.InvalidElementId :
                solidPatternElement.Id;

            mat.SurfaceForegroundPatternId = SurfacePatternId;
            mat.SurfaceForegroundPatternColor = new Color(245, 130, 85);
            mat.Color = new Color(245, 130, 85);

            var newAppearanceId = HighlightSettings
                .CreateNewAppearanceAssetElement(doc, new Color(245, 130, 85), 0.05);
            // The appearance asset is assigned only when the helper returns a valid id; otherwise
            // none is assigned here.
            if (!newAppearanceId.Equals(ElementId.InvalidElementId))
            {
                mat.AppearanceAssetId = newAppearanceId;
            }

            mat.Transparency = 80;

            trans.Commit();
            return mat;
        }
    }

    private string GetNameMaterial(Document doc)
    {
        var matName = "previewMaterial";
        var matNameList = new FilteredElementCollector(doc).OfClass(typeof(Material)).Select(element => element.Name)
            .ToList();
        // Finds the lowest free suffix. For example, with previewMaterial_0 and previewMaterial_1
        // already present, index 2 is the first unused one, so previewMaterial_2 is returned.
        var min = Enumerable.Range(0, int.MaxValue).FirstOrDefault(index => !matNameList.Contains(matName + "_" + index));
        return matName + "_" + min;
    }

    /// <summary>
    /// Keeps only open views that are not dependent views (their primary view id is invalid) and
    /// that can be printed.
    /// </summary>
    private List<View> GetAllOpenViews() => uidoc.GetOpenUIViews()
        .Select(uiView => uiView.ViewId)
        .Select(uidoc.Document.GetElement)
        .Where(element => element is View)
        .Cast<View>()
        .Where(view => view.GetPrimaryViewId() == ElementId.InvalidElementId)
        .Where(view => view.CanBePrinted)
        .ToList();
}
