/*
 * Static Revit helpers that move data between Revit documents and the planting-family tool's Env
 * and view-model objects. GetOrCreateMaterial and GetOrCreateLineStyle write into a family
 * document, reusing elements found by name or category and creating the rest, while
 * GetLineStyleForCurve reads a graphics style back into an EnvLineStyle. SettingPreviewImage
 * routes to one of two private exports; each opens a family file, activates a view named "Plan
 * Image", exports a bitmap into EnvPlantingGeometry and then reactivates the caller's document.
 * The remaining methods load families into a document, wrap planting symbols, materials, images
 * and type marks for the UI, and render one view to a temporary bitmap. GetOrCreateMaterial and
 * GetOrCreateLineStyle start no transaction themselves, so Revit needs one open around them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PlantingFamilyManager.Entities.EnvParameters;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using ImageType = Autodesk.Revit.DB.ImageType;
using PlantingFamilyManager.Properties;
using Path = System.IO.Path;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Holds no state; every method works only on the documents and objects passed in, so calls
    /// share nothing except what they write into those documents.
    /// </summary>
    public static class CommonRevitBL
    {
        #region Revit-Elements
        /// <summary>
        /// Requests a new material in revit.
        /// Checks if material already exists.
        /// </summary>
        public static ElementId GetOrCreateMaterial(Document familyDocument, EnvMaterial material)
        {
            // Stays null until one of the two returns assigns it, so the method never returns null
            // on a normal path.
            ElementId materialId = null;

            // Matching uses string.Equals, which is exact and case-sensitive, so "Oak" and "oak"
            // count as two different materials.
            IEnumerable<Material> materials =
                new FilteredElementCollector(familyDocument)
                    .OfClass(typeof(Material))
                    .Cast<Material>()
                    .Where(x => x.Name.Equals(material.Name));

            // An existing material is returned as it is: none of the colours, patterns or assets
            // below are applied to it. For example, if "Oak" already exists with a red colour and
            // the EnvMaterial says green, the result is still red.
            if (materials.Any())
            {
                materialId = materials.First().Id;
                return materialId;
            }

            // Only the name comes from Material.Create; every graphic property is copied from the
            // EnvMaterial onto the new element right after it.
            ElementId materialClassId = Material.Create(familyDocument, material.Name);

            // The id was just returned by Material.Create in the same document, so the cast is
            // expected to give a Material.
            Material materialElem = (familyDocument.GetElement(materialClassId) as Material);
            materialElem.Color = material.Color;
            materialElem.CutBackgroundPatternColor = material.CutBackgroundPatternColor;
            materialElem.CutForegroundPatternColor = material.CutForegroundPatternColor;
            materialElem.SurfaceBackgroundPatternColor = material.SurfaceBackgroundPatternColor;
            materialElem.SurfaceForegroundPatternColor = material.SurfaceForegroundPatternColor;
            materialElem.MaterialCategory = material.MaterialCategory;
            materialElem.MaterialClass = material.MaterialClass;
            materialElem.Smoothness = material.Smoothness;
            materialElem.Shininess = material.Shininess;
            materialElem.Transparency = material.Transparency;
            materialElem.UseRenderAppearanceForShading = material.UseRenderAppearanceForShading;

            // The four pattern blocks and the three asset blocks share one shape: skip when the
            // source is null, regenerate, find an element by its stored name, create it under that
            // name or overwrite the one found, then assign its id to the material.
            if (material.CutBackgroundPattern != null)
            {
                FillPatternElement fillPatternElement;
                // Regenerating before each collector makes elements created by earlier blocks,
                // such as a pattern that shares a name, visible to this lookup.
                familyDocument.Regenerate();
                var cutBackgroundPatternCollector = new FilteredElementCollector(familyDocument);
                // The fill pattern is looked up by CutBackgroundPatternName, the name it is
                // created under, so an existing pattern of that name is reused.
                fillPatternElement = cutBackgroundPatternCollector
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>()
                    .Where(x => x.Name.Equals(material.CutBackgroundPatternName)).FirstOrDefault();
                // The outer catch swallows any failure from creating, renaming or assigning the
                // pattern. The material then keeps its default cut background pattern and the
                // method still returns the new material's id.
                try
                {
                    if (fillPatternElement == null)
                    {
                        fillPatternElement =
                            FillPatternElement.Create(familyDocument, material.CutBackgroundPattern);
                        fillPatternElement.Name = material.CutBackgroundPatternName;
                    }
                    else
                    {
                        // If updating an existing pattern fails, its old definition is kept but it
                        // is still assigned to the material on the line after this block.
                        try
                        {
                            fillPatternElement.SetFillPattern(material.CutBackgroundPattern);
                        }
                        catch (Exception ex)
                        { }
                    }
                    materialElem.CutBackgroundPatternId = fillPatternElement.Id;
                }
                catch (Exception ex)
                { }
            }
            // Same lookup, create-or-update and assign as the cut background block, applied to the
            // cut foreground pattern and its name.
            if (material.CutForegroundPattern != null)
            {
                FillPatternElement fillPatternElement;
                familyDocument.Regenerate();
                var cutForegroundPatternCollector = new FilteredElementCollector(familyDocument);
                fillPatternElement = cutForegroundPatternCollector
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>()
                    .Where(x => x.Name.Equals(material.CutForegroundPatternName)).FirstOrDefault();
                try
                {
                    if (fillPatternElement == null)
                    {
                        fillPatternElement =
                            FillPatternElement.Create(familyDocument, material.CutForegroundPattern);
                        fillPatternElement.Name = material.CutForegroundPatternName;
                    }
                    else
                    {
                        try
                        {
                            fillPatternElement.SetFillPattern(material.CutForegroundPattern);
                        }
                        catch (Exception ex)
                        { }
                    }
                    materialElem.CutForegroundPatternId = fillPatternElement.Id;
                }
                catch (Exception ex)
                { }
            }
            // Same steps for the surface background pattern. Two patterns stored under one name
            // end up sharing a single FillPatternElement, and the later block overwrites its
            // definition.
            if (material.SurfaceBackgroundPattern != null)
            {
                FillPatternElement fillPatternElement;
                familyDocument.Regenerate();
                var surfaceBackgroundPatternCollector = new FilteredElementCollector(familyDocument);
                fillPatternElement = surfaceBackgroundPatternCollector
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>()
                    .Where(x => x.Name.Equals(material.SurfaceBackgroundPatternName)).FirstOrDefault();
                try
                {
                    if (fillPatternElement == null)
                    {
                        fillPatternElement =
                            FillPatternElement.Create(familyDocument, material.SurfaceBackgroundPattern);
                        fillPatternElement.Name = material.SurfaceBackgroundPatternName;
                    }
                    else
                    {
                        try
                        {
                            fillPatternElement.SetFillPattern(material.SurfaceBackgroundPattern);
                        }
                        catch (Exception ex)
                        { }
                    }
                    materialElem.SurfaceBackgroundPatternId = fillPatternElement.Id;
                }
                catch (Exception ex)
                { }
            }
            // Same steps for the surface foreground pattern, the last of the four.
            if (material.SurfaceForegroundPattern != null)
            {
                FillPatternElement fillPatternElement;
                familyDocument.Regenerate();
                var surfaceForegroundPatternCollector = new FilteredElementCollector(familyDocument);
                fillPatternElement = surfaceForegroundPatternCollector
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>()
                    .Where(x => x.Name.Equals(material.SurfaceForegroundPatternName)).FirstOrDefault();
                try
                {
                    if (fillPatternElement == null)
                    {
                        fillPatternElement =
                            FillPatternElement.Create(familyDocument, material.SurfaceForegroundPattern);
                        fillPatternElement.Name = material.SurfaceForegroundPatternName;
                    }
                    else
                    {
                        try
                        {
                            fillPatternElement.SetFillPattern(material.SurfaceForegroundPattern);
                        }
                        catch (Exception ex)
                        { }
                    }
                    materialElem.SurfaceForegroundPatternId = fillPatternElement.Id;
                }
                catch (Exception ex)
                { }
            }

            // Appearance assets follow the same steps. AppearanceAssetElement.Create takes the
            // name directly, so unlike the patterns no rename follows.
            if (material.AppearanceAsset != null)
            {
                AppearanceAssetElement appearanceElement;
                familyDocument.Regenerate();
                var appearanceCollector = new FilteredElementCollector(familyDocument);
                appearanceElement = appearanceCollector
                    .OfClass(typeof(AppearanceAssetElement))
                    .Cast<AppearanceAssetElement>()
                    .Where(x => x.Name.Equals(material.AppearanceAssetName)).FirstOrDefault();
                try
                {
                    if (appearanceElement == null)
                    {
                        // As with the patterns, the asset is looked up and created under
                        // AppearanceAssetName.
                        appearanceElement = AppearanceAssetElement.Create(familyDocument, material.AppearanceAssetName, material.AppearanceAsset);
                    }
                    else
                    {
                        // SetRenderingAsset replaces the rendering asset of the element found by
                        // name, so every material that uses that element picks up the change.
                        appearanceElement.SetRenderingAsset(material.AppearanceAsset);
                    }
                    materialElem.AppearanceAssetId = appearanceElement.Id;
                }
                catch (Exception ex)
                { }
            }
            // The structural asset follows the same steps; a failure is swallowed and leaves the
            // material without this asset.
            if (material.StructuralAsset != null)
            {
                PropertySetElement structuralAssetElement;
                familyDocument.Regenerate();
                var structuralAssetCollector = new FilteredElementCollector(familyDocument);
                // Structural and thermal assets are both PropertySetElements; the structural one
                // is looked up by StructuralAssetName and the thermal one by ThermalAssetName.
                structuralAssetElement = structuralAssetCollector
                    .OfClass(typeof(PropertySetElement))
                    .Cast<PropertySetElement>()
                    .Where(x => x.Name.Equals(material.StructuralAssetName)).FirstOrDefault();
                try
                {
                    // A new PropertySetElement is created from the structural asset and then
                    // renamed, so a later call finds it by StructuralAssetName.
                    if (structuralAssetElement == null)
                    {
                        structuralAssetElement = PropertySetElement.Create(familyDocument, material.StructuralAsset);
                        structuralAssetElement.Name = material.StructuralAssetName;
                    }
                    else
                    {
                        structuralAssetElement.SetStructuralAsset(material.StructuralAsset);
                    }
                    materialElem.StructuralAssetId = structuralAssetElement.Id;
                }
                catch (Exception ex)
                { }
            }
            // Same steps for the thermal asset. If ThermalAssetName equals StructuralAssetName,
            // the lookup finds the structural element and calls SetThermalAsset on it.
            if (material.ThermalAsset != null)
            {
                PropertySetElement thermalAssetElement;
                familyDocument.Regenerate();
                var thermalAssetCollector = new FilteredElementCollector(familyDocument);
                thermalAssetElement = thermalAssetCollector
                    .OfClass(typeof(PropertySetElement))
                    .Cast<PropertySetElement>()
                    .Where(x => x.Name.Equals(material.ThermalAssetName)).FirstOrDefault();
                try
                {
                    if (thermalAssetElement == null)
                    {
                        thermalAssetElement = PropertySetElement.Create(familyDocument, material.ThermalAsset);
                        thermalAssetElement.Name = material.ThermalAssetName;
                    }
                    else
                    {
                        thermalAssetElement.SetThermalAsset(material.ThermalAsset);
                    }
                    materialElem.ThermalAssetId = thermalAssetElement.Id;
                }
                catch (Exception ex)
                { }
            }

            // The result is the id from Material.Create, whatever happened to the patterns and
            // assets above.
            materialId = materialClassId;
            return materialId;
        }

        /// <summary>
        /// This function exports the geometry of the current family to an image.
        /// </summary>
        private static void ExportGeometryImage(Document document, EnvPlantingGeometry envPlantingGeometry, string filePath, PlantingFamilyViewModel ownerViewModel)
        {
            // The caller's view is captured first so that it can be made active again after the
            // clone document has been used.
            UIDocument activeUIDocument = new UIDocument(document);
            View? oldView = activeUIDocument.ActiveView;

            // Called before any other document is opened. InitializePreviews at the end of the
            // method is its counterpart and runs whether or not the export succeeds.
            ownerViewModel.RollbackAndClean();
            try
            {
                // filePath must point to a family file on disk. Opening it makes it the active
                // document, which image export from the active view relies on.
                UIDocument clonedFamilyDocument = (activeUIDocument.Application.OpenAndActivateDocument(filePath));
                // The group wraps the display-style change so that tg.RollBack later undoes it and
                // the file is left as it was.
                TransactionGroup tg = new TransactionGroup(clonedFamilyDocument.Document);
                try
                {
                    tg.Start(Resources.TransactionWrapper);
                    // First throws when no view has the title or name "Plan Image". The outer
                    // catch swallows this, after the finally block has restored the caller's
                    // document.
                    View planView = (new FilteredElementCollector(clonedFamilyDocument.Document))
                        .OfClass(typeof(View))
                        .Cast<View>()
                        .Where(x =>
                            x.Title == "Plan Image" || x.Name == "Plan Image")
                        .First();
                    Transaction t = new Transaction(clonedFamilyDocument.Document);
                    try
                    {
                        t.Start(Resources.TransactionWrapper);
                        // Realistic style is set only inside the group and is removed by the
                        // rollback once the image has been exported.
                        planView.DisplayStyle = DisplayStyle.Realistic;
                        t.Commit();
                    }
                    finally
                    {
                        t.Dispose();
                    }

                    // The view has to be active and refreshed, because the export uses
                    // ExportRange.VisibleRegionOfCurrentView.
                    clonedFamilyDocument.ActiveView = planView;
                    clonedFamilyDocument.RefreshActiveView();

                    ImageExportOptions option = new ImageExportOptions();
                    option.ZoomType = (ZoomFitType.FitToPage);
                    // The image is written next to the family file with only the extension
                    // changed. For example, a family at C:\Temp\Tree.rfa gives C:\Temp\Tree plus
                    // the extension from Resources.Bmp.
                    string imagePath = Path.ChangeExtension(filePath, Resources.Bmp);
                    option.FilePath = imagePath;
                    option.ExportRange = ExportRange.VisibleRegionOfCurrentView;
                    option.ImageResolution = ImageResolution.DPI_300;
                    // An older image at that path is deleted first, so the file read below can
                    // only come from this export.
                    if (System.IO.File.Exists(imagePath))
                    {
                        System.IO.File.Delete(imagePath);
                    }
                    // Exports at 300 DPI, fitted to the page, from the visible region of the
                    // active view.
                    clonedFamilyDocument.Document.ExportImage(option);
                    // Rolling back before the image is read discards every change made in this
                    // document; the exported file on disk is not affected.
                    tg.RollBack();
                    // The bitmap is loaded into the geometry object. This is the method's only
                    // output, since it returns nothing.
                    envPlantingGeometry.GeometryImage = FileSystemBL.GetImageFromFile(imagePath);

                }
                finally
                {
                    tg.Dispose();
                    // The original document is reopened by its saved path and activated again. It
                    // must be active before the next lines, because Revit will not close the
                    // document that is active.
                    activeUIDocument = (activeUIDocument.Application.OpenAndActivateDocument(document.PathName));
                    activeUIDocument.ActiveView = oldView;
                    // Closed with false, so the clone is not saved and the file on disk stays
                    // unchanged.
                    clonedFamilyDocument.Document.Close(false);
                }
            }
            catch (Exception)
            {
            }

            // Runs after both success and a swallowed failure; in the failure case GeometryImage
            // keeps its previous value.
            ownerViewModel.InitializePreviews();
        }

        /// <summary>
        /// This function exports the plan image of the current family to an image.
        /// </summary>
        private static void ExportPlanImage(Document document, EnvPlantingGeometry envPlantingGeometry, string filePath, PlantingFamilyViewModel ownerViewModel)
        {
            UIDocument activeUIDocument = new UIDocument(document);
            View? oldView = activeUIDocument.ActiveView;

            // Follows the same open, export, roll back and restore steps as ExportGeometryImage.
            // The only difference is that reference planes are hidden instead of switching the
            // display style.
            ownerViewModel.RollbackAndClean();
            try
            {
                UIDocument clonedFamilyDocument =
                    (activeUIDocument.Application.OpenAndActivateDocument(filePath));
                TransactionGroup tg = new TransactionGroup(clonedFamilyDocument.Document);
                try
                {
                    tg.Start(Resources.TransactionWrapper);
                    View planView = (new FilteredElementCollector(clonedFamilyDocument.Document))
                        .OfClass(typeof(View))
                        .Cast<View>()
                        .Where(x =>
                            x.Title == "Plan Image" || x.Name == "Plan Image")
                        .First();
                    // The collector is limited to elements visible in the plan view, so only
                    // reference planes shown there are hidden.
                    FilteredElementCollector filteredElementCollector = new(clonedFamilyDocument.Document, planView.Id);
                    var referencePlanes = filteredElementCollector.OfClass(typeof(ReferencePlane)).ToList();
                    if (referencePlanes != null)
                    {
                        if (referencePlanes.Any())
                        {
                            Transaction t = new Transaction(clonedFamilyDocument.Document);
                            try
                            {
                                t.Start(Resources.TransactionWrapper);
                                // Hiding the reference planes temporarily keeps them out of the
                                // exported plan image. Like every other change in the group, this
                                // is undone by tg.RollBack.
                                planView.HideElementsTemporary(referencePlanes.Select(x => x.Id).ToList());
                                t.Commit();
                            }
                            finally
                            {
                                t.Dispose();
                            }
                        }
                    }
                    clonedFamilyDocument.ActiveView = planView;
                    clonedFamilyDocument.RefreshActiveView();

                    ImageExportOptions option = new ImageExportOptions();
                    option.ZoomType = (ZoomFitType.FitToPage);
                    string imagePath = Path.ChangeExtension(filePath, Resources.Bmp);
                    option.FilePath = imagePath;
                    option.ExportRange = ExportRange.VisibleRegionOfCurrentView;
                    option.ImageResolution = ImageResolution.DPI_300;
                    if (System.IO.File.Exists(imagePath))
                    {
                        System.IO.File.Delete(imagePath);
                    }
                    clonedFamilyDocument.Document.ExportImage(option);
                    // The rollback leaves the family file with its reference planes visible again
                    // and with no saved change.
                    tg.RollBack();
                    envPlantingGeometry.GeometryImage = FileSystemBL.GetImageFromFile(imagePath);

                }
                finally
                {
                    tg.Dispose();
                    activeUIDocument = (activeUIDocument.Application.OpenAndActivateDocument(document.PathName));
                    activeUIDocument.ActiveView = oldView;
                    clonedFamilyDocument.Document.Close(false);
                }
            }
            catch (Exception)
            {
            }

            ownerViewModel.InitializePreviews();
        }
        #endregion

        #region LineStyles

        /// <summary>
        /// Get the line style for a curve.
        /// </summary>
        /// <param name="lineStyle">Graphical style of a line</param>
        public static EnvLineStyle GetLineStyleForCurve(GraphicsStyle lineStyle)
        {
            // Builds a detached description of a graphics style so it can be rebuilt in another
            // document with GetOrCreateLineStyle.
            EnvLineStyle envLineStyle = new EnvLineStyle();
            Document familyDocument = lineStyle.Document;
            var category = lineStyle.GraphicsStyleCategory;

            // The name is taken from the style's category, which is also the name
            // GetOrCreateLineStyle uses when it creates a subcategory.
            envLineStyle.Name = category.Name;

            envLineStyle.StyleType = lineStyle.GraphicsStyleType;

            envLineStyle.LineColor = lineStyle.GraphicsStyleCategory.LineColor;

            // The weight is read for the style's own type (projection or cut), so a style reports
            // the weight of only one of the two types.
            envLineStyle.LineWeight = lineStyle.GraphicsStyleCategory.GetLineWeight(envLineStyle.StyleType);

            if (category != null)
            {
                ElementId id = category.Id;
                // Compares the id's string form with Resources.InvalidElementId to pick between
                // two cases. In the first case only a parent category is recorded and
                // LineStyleCategory is left at its default. In the else case the category's own
                // BuiltInCategory is recorded as well.
                if (!id.ToString().Contains(Resources.InvalidElementId) ||
                    id.Equals(ElementId.InvalidElementId))
                {
                    var parent = category.Parent;
                    if (parent != null)
                    {
                        ElementId parentId = parent.Id;

                        // The parent is recorded only when its id string contains the resource
                        // value and its id is not InvalidElementId.
                        if (parentId.ToString().Contains(Resources.InvalidElementId) &&
                            !parentId.Equals(ElementId.InvalidElementId))
                        {
                            envLineStyle.ParentCategory = parent.BuiltInCategory;
                        }
                    }
                }
                else
                {
                    // LineStyleCategory stays at its default in the first branch.
                    // GetOrCreateLineStyle checks it against BuiltInCategory.INVALID to decide
                    // whether to create a subcategory.
                    envLineStyle.LineStyleCategory = category.BuiltInCategory;

                    if (category.Parent != null)
                    {
                        ElementId parentId = category.Parent.Id;

                        if (parentId.ToString().Contains(Resources.InvalidElementId) &&
                        !parentId.Equals(ElementId.InvalidElementId))
                        {
                            envLineStyle.ParentCategory = category.Parent.BuiltInCategory;
                        }
                    }
                }
            }

            // The pattern id is read for the same style type as the line weight above.
            var linePatternId = lineStyle.GraphicsStyleCategory.GetLinePatternId(lineStyle.GraphicsStyleType);
            if (!linePatternId.Equals(ElementId.InvalidElementId))
            {
                // An id that does not resolve to a LinePatternElement is kept as a raw id. A real
                // pattern element is copied as its LinePattern together with the element name, so
                // it can be rebuilt in another document.
                if (familyDocument.GetElement(linePatternId) is not LinePatternElement linePattern)
                {
                    envLineStyle.BuiltInLinePattern = linePatternId;
                }
                else
                {
                    envLineStyle.LinePattern = linePattern.GetLinePattern();
                    envLineStyle.LinePatternName = linePattern.Name;
                }
            }

            return envLineStyle;
        }

        /// <summary>
        /// Creates the subcategory for the line style, if it does not already exists.
        /// Returns the line styl
        /// </summary>
        public static GraphicsStyle GetOrCreateLineStyle(Document doc, EnvPlantingGeometry envPlantingGeometry, EnvLineStyle lineStyle)
        {
            GraphicsStyle gs = null;
            Categories categories = doc.Settings.Categories;
            Autodesk.Revit.DB.Category subCategory = null;
            ElementId subCategoryId = null;
            // Marks whether this call is the first time HandledStyles has seen the style. Weight,
            // colour and pattern are applied only in that case.
            bool isNewStyle = false;

            // An INVALID built-in category means a custom subcategory, identified by name. Any
            // other value means a built-in category that already exists in the document.
            if (lineStyle.LineStyleCategory.Equals(BuiltInCategory.INVALID))
            {
                // HandledStyles is a list of (id, name) pairs on the geometry object. It makes
                // sure each named subcategory is created at most once per geometry, whatever the
                // number of calls.
                var hasValue = envPlantingGeometry.HandledStyles.Where(x => x.Item2.Equals(lineStyle.Name));
                if (!hasValue.Any())
                {
                    // ParentCategory must name a category present in the document's Categories,
                    // because the new subcategory is placed under it.
                    var parentCategory = categories[lineStyle.ParentCategory];
                    subCategory = categories.NewSubcategory(parentCategory, lineStyle.Name);
                    subCategoryId = subCategory.Id;
                    // Regenerates so that the new subcategory's graphics style can be found by the
                    // collector at the end of the method.
                    doc.Regenerate();
                    envPlantingGeometry.HandledStyles.Add((subCategoryId, subCategory.Name));
                    isNewStyle = true;
                }
                else
                {
                    // A style already handled reuses its recorded id. subCategory stays null,
                    // which is safe only because isNewStyle remains false and the styling block is
                    // skipped. For example, a second call for "Hedge" returns the style created by
                    // the first call without changing its look.
                    subCategoryId = hasValue.First().Item1;
                }
            }
            else
            {
                FilteredElementCollector filteredElementCollector = new FilteredElementCollector(doc);
                // Finds the category through any graphics style that has a non-empty category name
                // and the requested built-in category.
                subCategory = filteredElementCollector
                        .OfClass(typeof(GraphicsStyle))
                        .Cast<GraphicsStyle>()
                        .Where(x => !x.GraphicsStyleCategory.Name.Equals(string.Empty) &&
                                    x.GraphicsStyleCategory.BuiltInCategory == lineStyle.LineStyleCategory)
                        .Select(x => x.GraphicsStyleCategory).FirstOrDefault();

                // When no graphics style in the document has the requested built-in category,
                // FirstOrDefault yields null and no style is returned.
                if (subCategory == null)
                    return gs;
                // Built-in categories are tracked in HandledStyles by id instead of by name.
                subCategoryId = subCategory.Id;

                if (!envPlantingGeometry.HandledStyles.Where(x => x.Item1.Equals(subCategoryId)).Any())
                {
                    // The name is stored as empty, so a later name lookup in the custom branch
                    // does not match this entry unless lineStyle.Name is empty as well.
                    envPlantingGeometry.HandledStyles.Add((subCategoryId, string.Empty));
                    isNewStyle = true;
                }
            }

            // Applies styling only on first handling. Later calls for the same style leave any
            // changes made in between untouched.
            if (isNewStyle)
            {
                // A null LineWeight leaves the category's current weight unchanged. When set, it
                // is applied for the stored style type.
                if (lineStyle.LineWeight != null)
                    subCategory.SetLineWeight((int)lineStyle.LineWeight, lineStyle.StyleType);

                subCategory.LineColor = lineStyle.LineColor;

                if (!lineStyle.BuiltInLinePattern.Equals(ElementId.InvalidElementId) || lineStyle.LinePattern != null)
                {
                    var filteredElementCollector = new FilteredElementCollector(doc);
                    ElementId linePatternEid = null;
                    if (lineStyle.LinePattern != null)
                    {
                        // An existing pattern is matched on the LinePattern's own name, while a
                        // new one is renamed to LinePatternName. If the two names differ, a later
                        // call finds nothing by name and creates another pattern element.
                        LinePatternElement linePattern = filteredElementCollector
                        .OfClass(typeof(LinePatternElement))
                        .Cast<LinePatternElement>()
                        .Where(x => !x.GetLinePattern().Name.Equals(string.Empty) &&
                                    x.GetLinePattern().Name.Equals(lineStyle.LinePattern.Name))
                        .FirstOrDefault();
                        if (linePattern == null)
                        {
                            // The rename is needed because a later lookup by name would not find
                            // the new element otherwise.
                            linePattern = LinePatternElement.Create(doc, lineStyle.LinePattern);
                            linePattern.Name = lineStyle.LinePatternName;
                        }
                        else
                        {
                            // Overwriting the found pattern changes every style in the document
                            // that uses it.
                            linePattern.SetLinePattern(lineStyle.LinePattern);
                        }
                        linePatternEid = linePattern.Id;
                    }
                    else
                    {
                        // Used only when no LinePattern object is present; the id captured by
                        // GetLineStyleForCurve is applied unchanged.
                        linePatternEid = lineStyle.BuiltInLinePattern;
                    }

                    subCategory.SetLinePatternId(linePatternEid, lineStyle.StyleType);
                }
            }

            // The final lookup matches on subCategoryId and returns null if no graphics style uses
            // that category id.
            FilteredElementCollector collector = new FilteredElementCollector(doc);
            gs = collector
                .OfClass(typeof(GraphicsStyle))
                .Cast<GraphicsStyle>()
                .Where(x => !x.GraphicsStyleCategory.Name.Equals(string.Empty) &&
                            x.GraphicsStyleCategory.Id.Equals(subCategoryId)).FirstOrDefault();
            return gs;
        }
        #endregion

        #region Image-Regeneration
        public static bool SettingPreviewImage(Document doc, EnvPlantingGeometry envPlantingGeometry, string savePath, ViewType selectedViewType, PlantingFamilyViewModel ownerViewModel)
        {
            bool isSuccess = false;
            // Only ThreeD and FloorPlan are handled; every other view type returns false without
            // exporting. The two handled cases return true even when the export swallowed an
            // error, so true means the export ran, not that an image was produced.
            switch (selectedViewType)
            {
                case ViewType.ThreeD:
                    ExportGeometryImage(doc, envPlantingGeometry, savePath, ownerViewModel);
                    isSuccess = true;
                    break;
                case ViewType.FloorPlan:
                    ExportPlanImage(doc, envPlantingGeometry, savePath, ownerViewModel);
                    isSuccess = true;
                    break;
            }
            return isSuccess;
        }
        #endregion Image-Regeneration

        /// <summary>
        /// Combines the given family into the new family
        /// </summary>
        public static void CombineFamily(Document doc, EnvFamilyGeometriesForCombineCollection envFamilyGeometriesForCombineCollection)
        {
            // Each family gets its own transaction, so an exception while placing one family stops
            // the loop and leaves the families committed before it in the document.
            foreach (EnvFamilyGeometriesForCombine combineFamily in envFamilyGeometriesForCombineCollection.ToCombineList)
            {
                //Openes the Family and returns instanze
                Transaction t = new Transaction(doc);
                try
                {
                    Family currentFamily = null;
                    t.Start(Resources.TransactionWrapper);
                    // A false result skips the placement, and the empty transaction is still
                    // committed.
                    bool isOk = doc.LoadFamily(combineFamily.RfaPath, out currentFamily);
                    if (isOk)
                    {
                        // Only the family's first type is used; any other types of the loaded
                        // family are never placed.
                        FamilySymbol fs =
                            doc.GetElement(currentFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                        // The symbol is activated before placement because Revit does not allow an
                        // instance of an inactive type to be created.
                        fs.Activate();
                        // The instance is placed at the origin of the document as a non-structural
                        // element.
                        FamilyInstance fi =
                            doc.FamilyCreate.NewFamilyInstance(XYZ.Zero, fs, StructuralType.NonStructural);

                        // The value is computed by RevitElementVisibilityUtils from the combine
                        // entry and is written to the instance's ELEMENT_IS_CUTTING parameter.
                        var visibleValue =
                            RevitElementVisibilityUtils.GetVisibilityParameterValue(combineFamily, true);


                        // Instances without that parameter are left with their default value.
                        var parameter = fi.get_Parameter(BuiltInParameter.ELEMENT_IS_CUTTING);
                        if (parameter != null)
                        {
                            parameter.Set(visibleValue);
                        }
                    }
                    t.Commit();
                }
                finally
                {
                    t.Dispose();
                }
            }
        }

        /// <summary>
        /// Returns all EnvSymbols which are planting families in the document
        /// </summary>
        public static List<EnvPlantingFamilySymbol> GetAllPlantingFamiliesFromDocument(Document doc)
        {
            List<EnvPlantingFamilySymbol> allFamilies = new List<EnvPlantingFamilySymbol>();

            // Collects element types in the planting category and casts each one to FamilySymbol.
            List<FamilySymbol> familySymbols = (new FilteredElementCollector(doc))
                                    .OfCategory(BuiltInCategory.OST_Planting)
                                    .WhereElementIsElementType().Cast<FamilySymbol>().ToList();

            foreach (FamilySymbol fs in familySymbols)
            {
                EnvPlantingFamilySymbol envSymbol = new EnvPlantingFamilySymbol(fs);
                allFamilies.Add(envSymbol);
            }

            return allFamilies;
        }

        /// <summary>
        /// Wraps the given symbols as they are, without filtering them by category, so the caller
        /// decides which ones to pass.
        /// </summary>
        public static List<EnvPlantingFamilySymbol> GetAllPlantingFamiliesFromDocument(List<FamilySymbol> familySymbols)
        {
            List<EnvPlantingFamilySymbol> allFamilies = new List<EnvPlantingFamilySymbol>();

            foreach (FamilySymbol fs in familySymbols)
            {
                EnvPlantingFamilySymbol envSymbol = new EnvPlantingFamilySymbol(fs);
                allFamilies.Add(envSymbol);
            }

            return allFamilies;
        }

        public static List<EnvUIMaterial> GetAllMaterialsFromDocument(Document doc)
        {
            List<EnvUIMaterial> envMaterials = new List<EnvUIMaterial>();
            // Every Material in the document is wrapped; no category or name filter is applied.
            List<Element> materials = new FilteredElementCollector(doc).OfClass(typeof(Material)).ToList();

            envMaterials = materials.Select(x => new EnvUIMaterial(x)).ToList();
            return envMaterials;
        }
        public static List<EnvAssociatedImage> GetAllImagesFromDocument(Document doc)
        {
            List<EnvAssociatedImage> envImages = new List<EnvAssociatedImage>();
            // Collects every ImageType in the document, using the Revit ImageType imported by the
            // alias at the top of the file.
            List<ImageType> imageTypes = new FilteredElementCollector(doc).OfClass(typeof(ImageType)).Cast<ImageType>().ToList();

            envImages = imageTypes.Select(x => new EnvAssociatedImage(x)).ToList();
            return envImages;
        }

        /// <summary>
        /// Returns a EnvTypeMark with all values inside the Document
        /// </summary>
        public static List<EnvTypeMark> GetAllTypeMarksFromDocument(Document doc, ElementId symbolItemId)
        {
            string currentTypeValue;
            List<EnvTypeMark> envTypeMarks = new();
            // When the id does not resolve to a FamilySymbol, the result is an empty list.
            if (doc.GetElement(symbolItemId) is FamilySymbol fm)
            {
                //Retrieve current families with the same typetext
                List<ElementId> currentWorkingDocumentKeySet = fm.GetSimilarTypes().ToList();
                List<Element> similarTypes = currentWorkingDocumentKeySet.Select(doc.GetElement).ToList();

                currentTypeValue = string.Empty;
                //Retrieve TypeText
                currentTypeValue = fm.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK)?.AsString() ?? string.Empty;
                if (currentTypeValue != string.Empty)
                {
                    envTypeMarks.Add(new()
                    {
                        TypeId = symbolItemId, TypeMark = currentTypeValue
                    });
                }

                // Types with a missing or empty type mark are skipped, so the result holds only
                // non-empty marks.
                foreach (Element type in similarTypes)
                {
                    currentTypeValue = string.Empty;
                    //Retrieve TypeText
                    currentTypeValue = type.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK)?.AsString() ?? string.Empty;

                    if (currentTypeValue != string.Empty)
                    {
                        envTypeMarks.Add(new() { TypeId = type.Id, TypeMark = currentTypeValue });
                    }
                }

                // Keeps the first entry for each mark. For example, the symbol with "T1", then
                // types marked "T1", "T2" and "", gives (symbol, "T1") and (second type, "T2").
                envTypeMarks = envTypeMarks.GroupBy(x => x.TypeMark).Select(x => x.First()).ToList();
            }
            return envTypeMarks;
        }

        /// <summary>
        /// This function exports the image of the given plan view to an image.
        /// </summary>
        public static System.Windows.Media.ImageSource CreateImagePreviewForSpecificView(Document doc, ElementId view2DId)
        {
            System.Windows.Media.ImageSource imgSource = null;
            var activeView2D = doc.GetElement(view2DId) as View;
            // view2DId must resolve to a View, since its Title is read at once. Slashes become "-"
            // so the title cannot add folder levels to the file name.
            string cloneHash = "_" + activeView2D.Title.Replace("/", "-");
            string tempDirectory = Path.GetTempPath();
            ImageExportOptions export = new ImageExportOptions();
            export.ZoomType = ZoomFitType.FitToPage;
            // Both names start with the temp folder, the document's hash code and the view id. The
            // export is told to write to this path without the title suffix.
            string imagePath = tempDirectory + doc.GetHashCode() + "--" + view2DId + ".bmp";
            // The file that is read back carries the title suffix. For example, view id 123 titled
            // "Floor Plan: Level 1" gives "…--123_Floor Plan: Level 1.bmp" in the temp folder.
            string previewImagePath = tempDirectory + doc.GetHashCode() + "--" + view2DId + cloneHash + ".bmp";
            export.FilePath = imagePath;
            export.ExportRange = ExportRange.SetOfViews;
            export.SetViewsAndSheets(new ElementId[] { view2DId });

            // Only the suffixed file is deleted, so a file read after a failed export cannot be an
            // older image of this view.
            if (System.IO.File.Exists(previewImagePath))
            {
                System.IO.File.Delete(previewImagePath);
            }

            // Export errors are swallowed, and the code goes on to read whatever file exists at
            // the preview path.
            try
            {
                doc.ExportImage(export);
            }
            catch (Exception)
            { }
            // The result is whatever FileSystemBL.GetImageFromFile returns for the preview path.
            imgSource = FileSystemBL.GetImageFromFile(previewImagePath);



            return imgSource;
        }
    }
}
