/*
 * Moves data between Revit documents and the plug-in's Env entities for planting families.
 * GetOrCreateMaterial and GetOrCreateLineStyle copy materials and line styles into a document,
 * reusing elements found by name. GetLineStyleForCurve reads a line style back out into an
 * EnvLineStyle. GetOrCreateLineStyle also records the categories it touches in the geometry's
 * HandledStyles, so later calls for the same style reuse them without applying settings again.
 * SettingPreviewImage opens a saved family file, exports an image of one of its views inside a
 * transaction group that is rolled back, stores the image on the geometry and returns to the
 * original document. The remaining methods collect planting symbols, materials, images and type
 * marks, and load saved families into a document for combining.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using PlantingFamilyManager.Common;
using PlantingFamilyManager.Entities.EnvParameters;
using PlantingFamilyManager.Views.ModifyGraphicRepresentationView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewEntities;
using PlantingFamilyManager.Views.PlantingFamilyManagerView.ViewModels;

namespace PlantingFamilyManager.Main
{
    /// <summary>
    /// Holds no fields, so every method works only on the documents and entities passed in. The
    /// material and line style helpers open no transaction of their own and must run inside the
    /// caller's. CombineFamily and the preview methods start their own transactions.
    /// </summary>
    public static class CommonRevitBL
    {
        #region private Method

        /// <summary>
        /// Produces the preview for the ThreeD choice. It remembers the active view, opens the
        /// family file at savePath and sets its first elevation view to Realistic display. It then
        /// activates that view, exports it as a 300 DPI image fitted to the page, rolls the changes
        /// back and loads the image into envGeometry.GeometryImage. Any exception in these steps is
        /// swallowed, and GeometryImage then keeps its previous value. The original document and
        /// view are restored afterwards.
        /// </summary>
        static private void CreateViewWithoutAnnotationView(Document doc, EnvPlantingGeometry envGeometry, String savePath, PlantingFamilyViewModel ownerViewModel)
        {
            var uiDoc = new UIDocument(doc);
            // tempUIDoc keeps the original document. If uiDoc still equals it after the try block,
            // the family file was never opened and nothing has to be switched back or closed.
            var tempUIDoc = uiDoc;
            // Saved here because the original document loses its active view when the family
            // document is activated.
            Autodesk.Revit.DB.View selectView = tempUIDoc.ActiveView;
            // RollbackAndClean runs before another document is opened, and InitializePreviews
            // closes the sequence at the end on every path, including failures.
            ownerViewModel.RollbackAndClean();
            try
            {
                uiDoc = tempUIDoc.Application.OpenAndActivateDocument(savePath);

                // The group lets the display-style change be undone as one unit once the image has
                // been written to disk.
                using (var transactionGroup = new TransactionGroup(uiDoc.Document))
                {
                    transactionGroup.Start(StringLookup.GetValueForUI(726360803));

                    var collector = new FilteredElementCollector(uiDoc.Document);
                    // First() throws when the family has no elevation view; the outer catch then
                    // skips the export, and the original document is reactivated below.
                    var fpe = collector.OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>()
                        .Where(x => x.ViewType == ViewType.Elevation).First();

                    using (var transaction = new Transaction(uiDoc.Document))
                    {
                        transaction.Start(StringLookup.GetValueForUI(726360781));
                        // Realistic display is what the exported elevation image shows.
                        fpe.DisplayStyle = DisplayStyle.Realistic;
                        transaction.Commit();
                    }

                    // The export range is the visible region of the current view, so the elevation
                    // has to be the active view and be refreshed before ExportImage runs.
                    uiDoc.ActiveView = fpe;
                    uiDoc.RefreshActiveView();

                    var iop = new ImageExportOptions();
                    iop.ZoomType = ZoomFitType.FitToPage;
                    // The image sits next to the family file with only the extension changed. For
                    // example, a family at C:\x\Tree.rfa gives C:\x\Tree with the looked-up
                    // extension.
                    var imagefilePath = System.IO.Path.ChangeExtension(savePath, StringLookup.GetValueForUI(726360881));
                    iop.FilePath = imagefilePath;
                    iop.ExportRange = ExportRange.VisibleRegionOfCurrentView;
                    iop.ImageResolution = ImageResolution.DPI_300;

                    // Removes any earlier image at this path before the new export is written.
                    if (System.IO.File.Exists(imagefilePath))
                    {
                        System.IO.File.Delete(imagefilePath);
                    }

                    uiDoc.Document.ExportImage(iop);
                    // Undoes the display-style change. The exported file is not part of the
                    // document, so it survives the rollback and is read on the next line.
                    transactionGroup.RollBack();

                    envGeometry.GeometryImage = FileSystemBL.GetImageFromFile(imagefilePath);
                }
            }
            catch (Exception)
            {
            }

            // Once the family document was opened, the original document has to be made active
            // again before the family document is closed, whether or not the export succeeded,
            // because Revit does not allow closing the active document through the API.
            if (uiDoc != tempUIDoc)
            {
                try
                {
                    // Reopening the original document by its path makes it active again. It can
                    // then take back its saved active view, and afterwards the family document can
                    // be closed.
                    tempUIDoc = tempUIDoc.Application.OpenAndActivateDocument(doc.PathName);
                    tempUIDoc.ActiveView = selectView;
                    // Closing without saving keeps the family file on disk exactly as it was
                    // before the preview.
                    uiDoc.Document.Close(false);
                }
                catch (Exception)
                {
                }
            }

            // Runs whether or not the image was produced.
            ownerViewModel.InitializePreviews();
        }

        /// <summary>
        /// Produces the preview for the FloorPlan choice. It follows the same open, export, roll
        /// back and restore sequence as CreateViewWithoutAnnotationView. The differences are that
        /// it uses the family's first floor plan and, instead of changing the display style,
        /// temporarily hides that plan's reference planes so they do not appear in the image.
        /// Exceptions are swallowed in the same way, leaving GeometryImage unchanged.
        /// </summary>
        static private void CreateViewWithAnnotationView(Document doc, EnvPlantingGeometry envGeometry, String savePath, PlantingFamilyViewModel ownerViewModel)
        {
            UIDocument uiDoc = new UIDocument(doc);
            UIDocument tempUIDoc = uiDoc;
            Autodesk.Revit.DB.View selectView = tempUIDoc.ActiveView;

            ownerViewModel.RollbackAndClean();
            try
            {
                uiDoc = tempUIDoc.Application.OpenAndActivateDocument(savePath);

                using (var transactionGroup = new TransactionGroup(uiDoc.Document))
                {
                    transactionGroup.Start(StringLookup.GetValueForUI(726360803));

                    var collector = new FilteredElementCollector(uiDoc.Document);
                    // First() throws when the family has no floor plan; the outer catch then skips
                    // the export, and the original document is reactivated below.
                    var fpe = collector.OfClass(typeof(Autodesk.Revit.DB.View)).Cast<Autodesk.Revit.DB.View>()
                                       .Where(x => x.ViewType == ViewType.FloorPlan).First();

                    // A collector scoped to the view's id returns only the elements visible in
                    // that plan, so only reference planes shown there are hidden.
                    var collectorRef = new FilteredElementCollector(uiDoc.Document, fpe.Id);
                    var referenceViewList = collectorRef.OfClass(typeof(Autodesk.Revit.DB.ReferencePlane)).ToList();

                    if (referenceViewList != null)
                    {
                        // Skips the transaction when the plan shows no reference planes.
                        if (referenceViewList.Any())
                        {
                            using (var transaction = new Transaction(uiDoc.Document))
                            {
                                transaction.Start(StringLookup.GetValueForUI(726360781));
                                // The temporary hide is made inside the group and is undone with
                                // it by the rollback after the export.
                                fpe.HideElementsTemporary(referenceViewList.Select(x => x.Id).ToList());
                                transaction.Commit();
                            }
                        }
                    }

                    uiDoc.ActiveView = fpe;
                    uiDoc.RefreshActiveView();

                    var iop = new ImageExportOptions();
                    iop.ZoomType = ZoomFitType.FitToPage;
                    var imagefilePath = System.IO.Path.ChangeExtension(savePath, StringLookup.GetValueForUI(726360881));
                    iop.FilePath = imagefilePath;
                    iop.ExportRange = ExportRange.VisibleRegionOfCurrentView;
                    iop.ImageResolution = ImageResolution.DPI_300;

                    if (System.IO.File.Exists(imagefilePath))
                    {
                        System.IO.File.Delete(imagefilePath);
                    }

                    uiDoc.Document.ExportImage(iop);

                    transactionGroup.RollBack();
                    envGeometry.GeometryImage = FileSystemBL.GetImageFromFile(imagefilePath);
                }
            }
            catch (Exception)
            {
            }

            // Same restore step as in CreateViewWithoutAnnotationView: the original document is
            // reactivated with its saved view, and the family document is closed without saving.
            if (uiDoc != tempUIDoc)
            {
                try
                {
                    tempUIDoc = tempUIDoc.Application.OpenAndActivateDocument(doc.PathName);
                    tempUIDoc.ActiveView = selectView;
                    uiDoc.Document.Close(false);
                }
                catch (Exception)
                {
                }
            }

            ownerViewModel.InitializePreviews();

        }

        #endregion

        /// <summary>
        /// The plan view a new filled-region family is drawn in: a floor plan that is no template.
        /// </summary>
        public static bool IsSpecificView(View view) =>
            view.ViewType == ViewType.FloorPlan && !view.IsTemplate;

        /// <summary>
        /// Returns the id of the first material whose name equals material.Name. If there is none,
        /// it creates a material with that name and copies the colors, category, class and shading
        /// values onto it. For each pattern or asset the EnvMaterial carries, it then finds an
        /// element of that name or creates one, and assigns its id. Failures in a single pattern or
        /// asset step are swallowed, so that slot keeps the new material's default.
        /// </summary>
        public static ElementId GetOrCreateMaterial(Document familyDocument, EnvMaterial material)
        {
            ElementId materialElementId = null;

            var materialCollector = new FilteredElementCollector(familyDocument);
            var materials = materialCollector.OfClass(typeof(Autodesk.Revit.DB.Material)).Cast<Autodesk.Revit.DB.Material>()
                .Where(x => x.Name == material.Name);

            if (materials.Any())
            {
                // An existing material of the same name is returned as it is; its colors, patterns
                // and assets are not compared or updated.
                materialElementId = materials.First().Id;
            }
            else
            {
                var materialId = Autodesk.Revit.DB.Material.Create(familyDocument, material.Name);
                var createdMaterial = familyDocument.GetElement(materialId) as Autodesk.Revit.DB.Material;
                createdMaterial.Color = material.Color;
                createdMaterial.CutBackgroundPatternColor = material.CutBackgroundPatternColor;
                createdMaterial.CutForegroundPatternColor = material.CutForegroundPatternColor;
                createdMaterial.SurfaceBackgroundPatternColor = material.SurfaceBackgroundPatternColor;
                createdMaterial.SurfaceForegroundPatternColor = material.SurfaceForegroundPatternColor;
                createdMaterial.MaterialCategory = material.MaterialCategory;
                createdMaterial.MaterialClass = material.MaterialClass;
                createdMaterial.Smoothness = material.Smoothness;
                createdMaterial.Shininess = material.Shininess;
                createdMaterial.Transparency = material.Transparency;
                createdMaterial.UseRenderAppearanceForShading = material.UseRenderAppearanceForShading;

                if (material.CutBackgroundPattern != null)
                {
                    // Each pattern and asset block regenerates and runs its own collector. As a
                    // result, an element created by an earlier block in this call can be found and
                    // reused by a later block that asks for the same name.
                    familyDocument.Regenerate();
                    var fillPatternCollector = new FilteredElementCollector(familyDocument);
                    // The lookup matches fill patterns by the pattern name they are created under,
                    // so an existing pattern of that name is reused.
                    var cutBackgroundPatternElement = fillPatternCollector.OfClass(typeof(Autodesk.Revit.DB.FillPatternElement)).Cast<Autodesk.Revit.DB.FillPatternElement>()
                        .Where(x => x.Name == material.CutBackgroundPatternName)
                        .FirstOrDefault();
                    
                    try
                    {
                        if (cutBackgroundPatternElement == null)
                        {
                            cutBackgroundPatternElement = Autodesk.Revit.DB.FillPatternElement.Create(familyDocument, material.CutBackgroundPattern);
                            // Giving the new element the pattern name is what lets the name lookup
                            // above find it on later calls.
                            cutBackgroundPatternElement.Name = material.CutBackgroundPatternName;
                        }
                        else
                        {
                            try
                            {
                                // An existing pattern takes the incoming definition. If
                                // SetFillPattern fails, the existing pattern is still assigned
                                // below with its old definition.
                                cutBackgroundPatternElement.SetFillPattern(material.CutBackgroundPattern);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // Both branches leave a non-null element here. Only a failure in
                        // FillPatternElement.Create skips this assignment.
                        createdMaterial.CutBackgroundPatternId = cutBackgroundPatternElement.Id;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Same find, create or overwrite steps as the cut background pattern, applied to
                // the cut foreground pattern.
                if (material.CutForegroundPattern != null)
                {
                    familyDocument.Regenerate();
                    var fillPatternCollector = new FilteredElementCollector(familyDocument);
                    var cutForegroundPatternElement = fillPatternCollector.OfClass(typeof(Autodesk.Revit.DB.FillPatternElement)).Cast<Autodesk.Revit.DB.FillPatternElement>()
                        .Where(x => x.Name == material.CutForegroundPatternName)
                        .FirstOrDefault();

                    try
                    {
                        if (cutForegroundPatternElement == null)
                        {
                            cutForegroundPatternElement = Autodesk.Revit.DB.FillPatternElement.Create(familyDocument, material.CutForegroundPattern);
                            cutForegroundPatternElement.Name = material.CutForegroundPatternName;
                        }
                        else
                        {
                            try
                            {
                                cutForegroundPatternElement.SetFillPattern(material.CutForegroundPattern);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        createdMaterial.CutForegroundPatternId = cutForegroundPatternElement.Id;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Same steps again, for the surface background pattern.
                if (material.SurfaceBackgroundPattern != null)
                {
                    familyDocument.Regenerate();
                    var fillPatternCollector = new FilteredElementCollector(familyDocument);
                    var surfaceBackgroundPatternElement = fillPatternCollector.OfClass(typeof(Autodesk.Revit.DB.FillPatternElement)).Cast<Autodesk.Revit.DB.FillPatternElement>()
                        .Where(x => x.Name == material.SurfaceBackgroundPatternName)
                        .FirstOrDefault();

                    try
                    {
                        if (surfaceBackgroundPatternElement == null)
                        {
                            surfaceBackgroundPatternElement = Autodesk.Revit.DB.FillPatternElement.Create(familyDocument, material.SurfaceBackgroundPattern);
                            surfaceBackgroundPatternElement.Name = material.SurfaceBackgroundPatternName;
                        }
                        else
                        {
                            try
                            {
                                surfaceBackgroundPatternElement.SetFillPattern(material.SurfaceBackgroundPattern);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        createdMaterial.SurfaceBackgroundPatternId = surfaceBackgroundPatternElement.Id;
                    }
                    catch (Exception)
                    {
                    }
                }

                // Same steps again, for the surface foreground pattern.
                if (material.SurfaceForegroundPattern != null)
                {
                    familyDocument.Regenerate();
                    var fillPatternCollector = new FilteredElementCollector(familyDocument);
                    var surfaceForegroundPatternElement = fillPatternCollector.OfClass(typeof(Autodesk.Revit.DB.FillPatternElement)).Cast<Autodesk.Revit.DB.FillPatternElement>()
                        .Where(x => x.Name == material.SurfaceForegroundPatternName)
                        .FirstOrDefault();

                    try
                    {
                        if (surfaceForegroundPatternElement == null)
                        {
                            surfaceForegroundPatternElement = Autodesk.Revit.DB.FillPatternElement.Create(familyDocument, material.SurfaceForegroundPattern);
                            surfaceForegroundPatternElement.Name = material.SurfaceForegroundPatternName;
                        }
                        else
                        {
                            try
                            {
                                surfaceForegroundPatternElement.SetFillPattern(material.SurfaceForegroundPattern);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        createdMaterial.SurfaceForegroundPatternId = surfaceForegroundPatternElement.Id;
                    }
                    catch (Exception)
                    {
                    }
                }

                if (material.AppearanceAsset != null)
                {
                    familyDocument.Regenerate();
                    var appearanceCollector = new FilteredElementCollector(familyDocument);
                    // Appearance assets are also matched by the name they are created under.
                    var appearanceElement = appearanceCollector.OfClass(typeof(Autodesk.Revit.DB.AppearanceAssetElement)).Cast<Autodesk.Revit.DB.AppearanceAssetElement>()
                                                               .Where(x => x.Name == material.AppearanceAssetName).FirstOrDefault();

                    try
                    {
                        if (appearanceElement == null)
                        {
                            // The name is passed to Create, so no rename is needed, unlike the
                            // fill patterns and property sets.
                            appearanceElement = Autodesk.Revit.DB.AppearanceAssetElement.Create(familyDocument, material.AppearanceAssetName, material.AppearanceAsset);
                        }
                        else
                        {
                            // SetRenderingAsset has no inner try of its own. If it fails, the
                            // outer catch also skips the assignment of AppearanceAssetId.
                            appearanceElement.SetRenderingAsset(material.AppearanceAsset);
                        }

                        createdMaterial.AppearanceAssetId = appearanceElement.Id;
                    }
                    catch (Exception)
                    {
                    }
                }

                if (material.StructuralAsset != null)
                {
                    familyDocument.Regenerate();
                    var structuralCollector = new FilteredElementCollector(familyDocument);
                    // Structural and thermal assets share the PropertySetElement class, so each is
                    // looked up by its own asset name.
                    var structuralElement = structuralCollector.OfClass(typeof(Autodesk.Revit.DB.PropertySetElement)).Cast<Autodesk.Revit.DB.PropertySetElement>()
                                .Where(x => x.Name == material.StructuralAssetName).FirstOrDefault();

                    try
                    {
                        if (structuralElement == null)
                        {
                            // PropertySetElement.Create takes no name, so the element is renamed
                            // afterwards to make the name lookup above match it next time.
                            structuralElement = Autodesk.Revit.DB.PropertySetElement.Create(familyDocument, material.StructuralAsset);
                            structuralElement.Name = material.StructuralAssetName;
                        }
                        else
                        {
                            // An existing element of that name takes the incoming structural
                            // asset. A failure here skips the assignment below.
                            structuralElement.SetStructuralAsset(material.StructuralAsset);
                        }

                        createdMaterial.StructuralAssetId = structuralElement.Id;
                    }
                    catch (Exception)
                    {
                    }
                }

                if (material.ThermalAsset != null)
                {
                    // Thermal assets follow the same find-or-create steps as the structural asset,
                    // within the same element class.
                    familyDocument.Regenerate();
                    var thermalCollector = new FilteredElementCollector(familyDocument);
                    var thermalElement = thermalCollector.OfClass(typeof(Autodesk.Revit.DB.PropertySetElement)).Cast<Autodesk.Revit.DB.PropertySetElement>()
                                          .Where(x => x.Name == material.ThermalAssetName).FirstOrDefault();

                    try
                    {
                        if (thermalElement == null)
                        {
                            thermalElement = Autodesk.Revit.DB.PropertySetElement.Create(familyDocument, material.ThermalAsset);
                            thermalElement.Name = material.ThermalAssetName;
                        }
                        else
                        {
                            thermalElement.SetThermalAsset(material.ThermalAsset);
                        }

                        createdMaterial.ThermalAssetId = thermalElement.Id;
                    }
                    catch (Exception)
                    {
                    }
                }

                // The new material's id is returned even if some pattern or asset steps failed.
                materialElementId = materialId;
            }

            return materialElementId;
        }

        /// <summary>
        /// Builds an EnvLineStyle from a graphics style: name and color from its category, plus
        /// line weight and line pattern for the style's own GraphicsStyleType. The category goes
        /// into LineStyleCategory, or only its parent into ParentCategory, depending on a text test
        /// of the ids. GetOrCreateLineStyle treats a LineStyleCategory of BuiltInCategory.INVALID
        /// as a request for a new subcategory under ParentCategory.
        /// </summary>
        public static EnvLineStyle GetLineStyleForCurve(GraphicsStyle lineStyle)
        {
            EnvLineStyle envLineStyle = new EnvLineStyle();
            var doc = lineStyle.Document;
            var graphicsStyleCategory = lineStyle.GraphicsStyleCategory;
            envLineStyle.Name = graphicsStyleCategory.Name;
            envLineStyle.StyleType = lineStyle.GraphicsStyleType;
            envLineStyle.LineColor = lineStyle.GraphicsStyleCategory.LineColor;
            // Weight is read for the same style type that is stored above, so a cut style yields
            // the cut weight.
            envLineStyle.LineWeight = lineStyle.GraphicsStyleCategory.GetLineWeight(envLineStyle.StyleType);

            if (graphicsStyleCategory != null)
            {
                var currentCategoryId = graphicsStyleCategory.Id;
                // Ids whose text lacks the looked-up value, and the invalid id, take this branch:
                // the category itself is not recorded, and only a parent that passes the same test
                // goes into ParentCategory. Any other id is cast straight to BuiltInCategory in
                // the else branch.
                if (!currentCategoryId.ToString().Contains(StringLookup.GetValueForUI(726360871)) || 
                    currentCategoryId.Equals(ElementId.InvalidElementId))
                {
                    var parentCategory = graphicsStyleCategory.Parent;
                    if (parentCategory != null)
                    {
                        var parentCategoryId = parentCategory.Id;
                        if (parentCategoryId.ToString().Contains(StringLookup.GetValueForUI(726360871)) &&
                            !parentCategoryId.Equals(ElementId.InvalidElementId))
                        {
                            // The parent's integer id is cast directly to BuiltInCategory.
                            envLineStyle.ParentCategory = (BuiltInCategory)parentCategoryId.IntegerValue;
                        }
                    }
                }
                else 
                {
                    // The category's integer id is cast directly to BuiltInCategory.
                    envLineStyle.LineStyleCategory = (BuiltInCategory)currentCategoryId.IntegerValue;
                    if (graphicsStyleCategory.Parent != null)
                    {
                        var parentCategoryId = graphicsStyleCategory.Parent.Id;
                        if (parentCategoryId.ToString().Contains(StringLookup.GetValueForUI(726360871)) && 
                            !parentCategoryId.Equals(ElementId.InvalidElementId))
                        {
                            envLineStyle.ParentCategory = (BuiltInCategory)parentCategoryId.IntegerValue;
                        }   
                    }
                }
            }

            // The invalid id means the style has no line pattern set, so both pattern fields stay
            // unset.
            var linePatternId = lineStyle.GraphicsStyleCategory.GetLinePatternId(lineStyle.GraphicsStyleType);
            if (!linePatternId.Equals(ElementId.InvalidElementId))
            {
                var linePatternElement = doc.GetElement(linePatternId) as LinePatternElement;
                if (linePatternElement == null)
                {
                    // An id that does not resolve to a LinePatternElement is kept as a raw id.
                    // GetOrCreateLineStyle then assigns it directly without creating anything.
                    envLineStyle.BuiltInLinePattern = linePatternId;
                }
                else
                {
                    // A custom pattern is copied with its name so GetOrCreateLineStyle can
                    // recreate it in another document.
                    envLineStyle.LinePattern = linePatternElement.GetLinePattern();
                    envLineStyle.LinePatternName = linePatternElement.Name;
                }
            }

            return envLineStyle;
        }

        /// <summary>
        /// Returns the graphics style of a category chosen for lineStyle, or null when no such
        /// style exists. An INVALID LineStyleCategory means a subcategory named lineStyle.Name is
        /// created under ParentCategory, or reused from HandledStyles. Otherwise the category of
        /// the first graphics style with that name is used. Weight, color and pattern are applied
        /// only when a category is first added to HandledStyles, so repeated calls for one geometry
        /// leave earlier settings in place.
        /// </summary>
        public static GraphicsStyle GetOrCreateLineStyle(Document doc, EnvPlantingGeometry envPlantingGeometry, EnvLineStyle lineStyle)
        {
            GraphicsStyle lineGraphicStyle = null;

            var allCategories = doc.Settings.Categories;
            Category targetCategory = null;

            ElementId currentCategoryId = null;
            var isLinePatternSet = false;
            if (lineStyle.LineStyleCategory.Equals(BuiltInCategory.INVALID))
            {
                // Created subcategories are recorded with their name in Item2, so a second request
                // with the same name reuses the first one's id.
                var handledStylesByName = envPlantingGeometry.HandledStyles.Where(handledStyle => handledStyle.Item2 == lineStyle.Name);
                if (!handledStylesByName.Any())
                {
                    var parentCategory = allCategories.get_Item(lineStyle.ParentCategory);
                    // The new subcategory is placed under the category looked up by
                    // ParentCategory.
                    targetCategory = allCategories.NewSubcategory(parentCategory, lineStyle.Name);
                    currentCategoryId = targetCategory.Id;
                    // Regenerates after adding the subcategory, before its settings are applied
                    // and its graphics style is looked up.
                    doc.Regenerate();
                    envPlantingGeometry.HandledStyles.Add((currentCategoryId, targetCategory.Name));
                    isLinePatternSet = true;
                }
                else
                {
                    // targetCategory stays null on this path, but isLinePatternSet is also false,
                    // so the settings block below never uses it.
                    currentCategoryId = handledStylesByName.First().Item1;
                }
            }
            else
            {
                var collector = new FilteredElementCollector(doc);
                targetCategory = collector.OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>()
                                          .Where(handledStyle => handledStyle.Name == lineStyle.Name)
                                          .Select(g => g.GraphicsStyleCategory)
                                          .FirstOrDefault();

                // No graphics style in the document has the requested name: no style is returned.
                if (targetCategory == null)
                    return lineGraphicStyle;
                currentCategoryId = targetCategory.Id;

                // Existing categories are recorded with an empty name. The name lookup above
                // therefore never matches them; only this id check does, so their settings are
                // applied once per geometry.
                if (!envPlantingGeometry.HandledStyles.Where(handleStyle => handleStyle.Item1 == currentCategoryId).Any())
                {
                    envPlantingGeometry.HandledStyles.Add((currentCategoryId, string.Empty));
                    isLinePatternSet = true;
                }
            }


            if (isLinePatternSet)
            {
                if (lineStyle.LineWeight != null)
                {
                    // LineWeight is nullable. When it is null, the category's current weight is
                    // left as it is.
                    targetCategory.SetLineWeight((int)lineStyle.LineWeight, lineStyle.StyleType);
                }
                targetCategory.LineColor = lineStyle.LineColor;

                // A pattern is set only when the style carries a custom pattern or a valid
                // built-in pattern id. Otherwise the category keeps its current pattern.
                if (!lineStyle.BuiltInLinePattern.Equals(ElementId.InvalidElementId) || lineStyle.LinePattern != null)
                {
                    var linePatterncollector = new FilteredElementCollector(doc);
                    ElementId linePatternId = null;

                    if (lineStyle.LinePattern != null)
                    {
                        // The lookup uses the name stored inside LinePattern, while a newly
                        // created element is named with LinePatternName.
                        var linePattern = linePatterncollector.OfClass(typeof(LinePatternElement)).Cast<LinePatternElement>()
                                                              .Where(handledStyle => handledStyle.Name == lineStyle.LinePattern.Name)
                                                              .FirstOrDefault();

                        if (linePattern == null)
                        {
                            linePattern = LinePatternElement.Create(doc, lineStyle.LinePattern);
                            linePattern.Name = lineStyle.LinePatternName;
                        }
                        else
                        {
                            // An existing pattern of that name takes the incoming definition.
                            linePattern.SetLinePattern(lineStyle.LinePattern);
                        }

                        linePatternId = linePattern.Id;
                    }
                    else
                    {
                        linePatternId = lineStyle.BuiltInLinePattern;
                    }

                    // The pattern is set for the same style type whose weight was set above.
                    targetCategory.SetLinePatternId(linePatternId, lineStyle.StyleType);
                }
            }

            // Looks up the style by category id rather than by name. This works for both branches,
            // including a reused subcategory whose Category object was never fetched. The result
            // is null if no style has that category.
            var graphiccollector = new FilteredElementCollector(doc);
            lineGraphicStyle = graphiccollector.OfClass(typeof(GraphicsStyle)).Cast<GraphicsStyle>()
                                               .Where(handledStyle => handledStyle.GraphicsStyleCategory.Id == currentCategoryId)
                                               .FirstOrDefault();

            return lineGraphicStyle;
        }

        /// <summary>
        /// ThreeD runs the elevation export with Realistic display, and FloorPlan runs the floor
        /// plan export with reference planes hidden. Both return true even when the export failed
        /// inside, because those helpers swallow their errors. Any other view type does nothing and
        /// returns false.
        /// </summary>
        public static bool SettingPreviewImage(Document doc, EnvPlantingGeometry envPlantingGeometry, string savePath,
            ViewType selectedViewType, PlantingFamilyViewModel ownerViewModel)
        {
            var returnResult = false;
            switch (selectedViewType)
            {
                case ViewType.ThreeD:
                    CreateViewWithoutAnnotationView(doc, envPlantingGeometry, savePath, ownerViewModel);
                    returnResult = true;
                    break;

                case ViewType.FloorPlan:
                    CreateViewWithAnnotationView(doc, envPlantingGeometry, savePath, ownerViewModel);
                    returnResult = true;
                    break;
            }

            return returnResult;
        }

        /// <summary>
        /// For each entry in ToCombineList, loads the family from RfaPath in its own transaction
        /// and places an instance of its first symbol at the origin. It then sets one instance
        /// parameter from RevitElementVisibilityUtils.GetVisibilityParameterValue. When LoadFamily
        /// returns false, nothing is placed for that entry and the empty transaction still commits.
        /// </summary>
        public static void CombineFamily(Document doc, EnvFamilyGeometriesForCombineCollection envFamilyGeometriesForCombineCollection)
        {
            foreach (var envFamilyGeometriesForCombine in envFamilyGeometriesForCombineCollection.ToCombineList)
            {
                Family combinedFamily = null;

                using (var transaction = new Transaction(doc))
                {
                    transaction.Start(StringLookup.GetValueForUI(726360863));

                    var isLoaded = doc.LoadFamily(envFamilyGeometriesForCombine.RfaPath, out combinedFamily);
                    if (isLoaded)
                    {
                        var combiningFamilySymbol = doc.GetElement(combinedFamily.GetFamilySymbolIds().First()) as FamilySymbol;
                        // A family symbol must be active before an instance of it can be created.
                        combiningFamilySymbol.Activate();

                        // Every combined family is placed at XYZ.Zero, so all parts share the host
                        // family's origin.
                        var combiningFamilyInstance = doc.FamilyCreate.NewFamilyInstance(XYZ.Zero, combiningFamilySymbol, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);

                        var visibilityParamValue = RevitElementVisibilityUtils.GetVisibilityParameterValue(envFamilyGeometriesForCombine);
                        // The parameter is fetched by a built-in id cast from an integer. It is
                        // set only when the instance actually has that parameter.
                        var visibilityParam = combiningFamilyInstance.get_Parameter((BuiltInParameter)(-1001808));
                        if (visibilityParam != null)
                        {
                            visibilityParam.Set(visibilityParamValue);
                        }
                    }

                    transaction.Commit();
                }

            }
        }

        #region Get Data from document

        public static List<EnvPlantingFamilySymbol> GetAllPlantingFamiliesFromDocument(Document doc)
        {
            var result = new List<EnvPlantingFamilySymbol>();

            // Collects every element type in the planting category and casts each one to
            // FamilySymbol.
            var plantingFamiliesCollction = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_Planting).WhereElementIsElementType().Cast<FamilySymbol>().ToList();

            foreach (FamilySymbol symbol in plantingFamiliesCollction)
            {
                var newItem = new EnvPlantingFamilySymbol(symbol);
                result.Add(newItem);
            }

            return result;
        }

        /// <summary>
        /// Wraps the given symbols without filtering them by category.
        /// </summary>
        public static List<EnvPlantingFamilySymbol> GetAllPlantingFamiliesFromDocument(List<FamilySymbol> familySymbols)
        {
            var result = new List<EnvPlantingFamilySymbol>();

            foreach (FamilySymbol symbol in familySymbols)
            {
                var newItem = new EnvPlantingFamilySymbol(symbol);
                result.Add(newItem);
            }

            return result;
        }

        public static List<EnvUIMaterial> GetAllMaterialsFromDocument(Document doc)
        {
            var result = new List<EnvUIMaterial>();

            // Collects every material in the document, not only those used by planting families.
            var elements = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Material)).ToList();
            result = elements.Select(x => new EnvUIMaterial(x)).ToList();

            return result;
        }

        public static List<EnvAssociatedImage> GetAllImagesFromDocument(Document doc)
        {
            var result = new List<EnvAssociatedImage>();

            // Collects every image type in the document.
            var elements = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.ImageType)).Cast<ImageType>().ToList();
            result = elements.Select(x => new EnvAssociatedImage(x)).ToList();

            return result;
        }

        /// <summary>
        /// Returns the non-empty type marks of the given symbol and of the types Revit reports as
        /// similar to it, each flagged by whether its category is planting. Returns an empty list
        /// when the id is not a FamilySymbol.
        /// </summary>
        public static List<EnvTypeMark> GetAllTypeMarksFromDocument(Document doc, ElementId symbolItemId)
        {
            var result = new List<EnvTypeMark>();

            var currentElement = doc.GetElement(symbolItemId) as FamilySymbol;
            if (currentElement != null)
            {
                var similarTypeIds = currentElement.GetSimilarTypes().ToList();
                var similarTypeElements = similarTypeIds.Select(doc.GetElement).ToList();
                var typeMark = string.Empty;

                typeMark = currentElement.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK)?.AsString() ?? string.Empty;
                if (typeMark != string.Empty)
                {
                    // The requested symbol is added first, so it wins any duplicate mark in the
                    // grouping below.
                    result.Add(new EnvTypeMark() { TypeId = symbolItemId, TypeMark = typeMark, IsPlantingFamily = currentElement.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_Planting });
                }

                foreach (ElementType elementType in similarTypeElements)
                {
                    typeMark = string.Empty;
                    
                    typeMark = elementType.get_Parameter(BuiltInParameter.ALL_MODEL_TYPE_MARK)?.AsString() ?? string.Empty;
                    if (typeMark != string.Empty)
                    {
                        result.Add(new EnvTypeMark() { TypeId = elementType.Id, TypeMark = typeMark, IsPlantingFamily = elementType.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_Planting });
                    }
                }

                // Keeps the first entry for each mark. For example, symbol A marked T1, similar B
                // marked T1 and C marked T2 yield A with T1 and C with T2.
                result = result.GroupBy(x => x.TypeMark).Select(x => x.First()).ToList();
            }


            return result;
        }

        /// <summary>
        /// Exports the given view as an image to the temp folder and loads it as an ImageSource.
        /// The file name is built from the document's hash code and the view id. The file that is
        /// read back is at a second path that also includes the adjusted view title. Export errors
        /// are swallowed; the result is then whatever GetImageFromFile returns for that path.
        /// </summary>
        public static System.Windows.Media.ImageSource CreateImagePreviewForSpecificView(Document doc, ElementId view2DId)
        {
            ImageSource imageSource = null;

            var targetView = doc.GetElement(view2DId) as Autodesk.Revit.DB.View;

            // The title passes through a text replacement and gets a prefix, both from the lookup,
            // before it becomes part of the file name that is read.
            var viewTitle = StringLookup.GetValueForUI(726360958) + targetView.Title.Replace(StringLookup.GetValueForUI(726360948), StringLookup.GetValueForUI(726360940));
            var tempDirectory = System.IO.Path.GetTempPath();

            var iop = new ImageExportOptions();
            iop.ZoomType = ZoomFitType.FitToPage;
            // The document's hash code and the view id keep names apart for different open
            // documents and views within one session.
            var imagefilePath = string.Format(StringLookup.GetValueForUI(726360931), tempDirectory, doc.GetHashCode(), view2DId);
            var imagefilePathForAreaScheme = string.Format(StringLookup.GetValueForUI(726360910), tempDirectory, doc.GetHashCode(), view2DId, viewTitle);
            iop.FilePath = imagefilePath;
            iop.ExportRange = ExportRange.SetOfViews;
            // Exports only this single view, instead of the visible region of the active view.
            iop.SetViewsAndSheets(new List<ElementId>() { view2DId });

            // Deleting the file that will be read means a failed export cannot return an image
            // left over from an earlier call for the same document and view.
            if (System.IO.File.Exists(imagefilePathForAreaScheme))
            {
                System.IO.File.Delete(imagefilePathForAreaScheme);
            }

            try
            {
                doc.ExportImage(iop);
            }
            catch (Exception)
            {
            }

            imageSource = FileSystemBL.GetImageFromFile(imagefilePathForAreaScheme);

            return imageSource;
        }
        #endregion
    }
}
