/*
 * Builds a Revit family from the geometry of a Rhino-imported shape, loads it into the active
 * project and returns one of its family symbols, or null on a name clash or any exception. The
 * category picks a template under the common documents folder, which is created from the 2019
 * template when missing. The shape's geometry is copied into a new family document, optionally
 * with a replaced material and graphics style, then stored as a free-form solid or a DirectShape
 * moved to the origin. The family is saved to the temp folder, given a type and loaded. For
 * planting, that family is nested in a second family that carries a height parameter. Both the
 * project document and rhinoObject (its NewFamilyName and Material) are changed along the way.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.DB;
using RevitDocument = Autodesk.Revit.DB.Document;
using RevitXYZ = Autodesk.Revit.DB.XYZ;
using RevitMaterial = Autodesk.Revit.DB.Material;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using RhinoImport.Translation;
using System;
using System.IO;
using System.Linq;
using Mesh = Autodesk.Revit.DB.Mesh;
using Curve = Autodesk.Revit.DB.Curve;

namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The source geometry comes from the first id in rhinoObject.Shapes, and the long category
        /// value must equal one entry of CategoriesList. MaterialName is looked up by name in the
        /// family document, and is created there when replacement is on and no material has that
        /// name.
        /// </summary>
        public FamilySymbol CreateNewFamily(RhinoObject rhinoObject, long category, string newFamilyName, string MaterialName)
        {
            try
            {
                // Stores the name before any suffix; it later names the temp .rfa file.
                rhinoObject.NewFamilyName = newFamilyName;
                // Keeps the unsuffixed name for the clash check, the family type name and, for
                // planting, the outer family's file and symbol match.
                string secondfanilyName = newFamilyName;
                // If no entry matches, FirstOrDefault yields null, the property access throws and
                // the outer catch returns null.
                BuiltInCategory builtInCategory = CategoriesList.Where(x => (long)x.BuildInCategory == category).FirstOrDefault().BuildInCategory;
                // For planting the loaded inner family is renamed with this suffix, e.g. "Tree"
                // becomes "Tree_Mass", leaving "Tree" for the outer family.
                if (builtInCategory == BuiltInCategory.OST_Planting)
                    newFamilyName += "_Mass";

                Element element = _doc.GetElement(rhinoObject.Shapes.FirstOrDefault());
                // The template's relative path depends on category and Revit version and is
                // combined with the common documents folder.
                string templateByCategory = Utilities.GetTemplateByCategory(builtInCategory, RevitVersion);
                string documentsPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments);

                string templatePath = System.IO.Path.Combine(documentsPath, templateByCategory);
                // When the version-specific template is absent, the 2019 template for the same
                // category is opened and saved at the expected path, so this and later calls can
                // open it.
                if (!File.Exists(templatePath))
                {
                    string templateByCategory1 = Utilities.GetTemplateByCategory(builtInCategory, "2019");
                    string templatePath1 = System.IO.Path.Combine(documentsPath, templateByCategory1);
                    RevitDocument newFamilyDoc = _uiApp.Application.NewFamilyDocument(templatePath1);
                    SaveAsOptions saveAsOptions = new SaveAsOptions();
                    saveAsOptions.OverwriteExistingFile = true;
                    newFamilyDoc.SaveAs(templatePath, saveAsOptions);
                    newFamilyDoc.Close(false);

                }
                FamilyOption familyOption = new FamilyOption();

                // Create a new family document based on the template
                RevitDocument familyDoc = _uiApp.Application.NewFamilyDocument(templatePath);

                FilteredElementCollector CurrentprojectFamilies = new FilteredElementCollector(_doc);
                // A project family with the unsuffixed name ends the method with a dialog. The
                // symbol shown is any project symbol of that name, or else the family's first
                // symbol.
                var q = CurrentprojectFamilies.OfClass(typeof(Family)).Cast<Family>().ToList().Where(x => x.Name == secondfanilyName).FirstOrDefault();

                if (q != null)
                {

                    FilteredElementCollector instanceFamilies = new FilteredElementCollector(_doc);
                    var fam = instanceFamilies.OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList().Where(x => x.Name == secondfanilyName).FirstOrDefault();
                    if (fam != null) { }
                    else
                    {
                        ElementId familyId = q.GetFamilySymbolIds().FirstOrDefault();
                        if (familyId != null || familyId != ElementId.InvalidElementId)
                        {
                            fam = (FamilySymbol)_doc.GetElement(familyId);
                        }
                    }
                    if (fam != null)
                    {
                        TaskDialog tk = new TaskDialog(Dictionary.strFamilyExists);
                        tk.MainInstruction = Dictionary.strFamWithName + fam.FamilyName + Dictionary.strAlreadyExists;
                        tk.MainContent = Dictionary.strUseAnotherName;
                        tk.Show();
                        return null;
                    }
                }
                // Create a transaction to make modifications
                Transaction tranny = new Transaction(familyDoc, "Create The Family");
                // This family-document transaction stays open through geometry conversion, apart
                // from the pause around the first LoadFamily.
                tranny.Start();

                // Assuming objects is a collection of GeometryObject objects
                List<GeometryObject> objects = new List<GeometryObject>();

                var lst = new List<GeometryObject>();
                var curvesList = new List<GeometryObject>();

                var shapeELEMENT = rhinoObject.Shapes.FirstOrDefault();
                var shapeElementOrg = _doc.GetElement(shapeELEMENT);
                var geoElement = shapeElementOrg.get_Geometry(new Options());

                // Conditionally set graphics style based on user preferences
                GraphicsStyle graphicsStyle = null;
                // A style is set only when replacement is requested and a style is given. It is
                // matched by name in the new family document and created there when absent. If it
                // stays null, curves keep their own style.
                if (rhinoObject.IsReplaceGraphicsStyle == true && rhinoObject.GraphicsStyle != null)
                {
                    var currentGsCollector = new FilteredElementCollector(familyDoc);
                    var AllCurrentGraphicsStyles = (from e in currentGsCollector.OfClass(typeof(GraphicsStyle))
                                                    select e).Cast<GraphicsStyle>().ToList();
                    graphicsStyle = AllCurrentGraphicsStyles.Where(x => x.Name == rhinoObject.GraphicsStyle.Name).FirstOrDefault();
                    if (graphicsStyle == null)
                    {
                        graphicsStyle = CreateNewGraphicsStyle(familyDoc, rhinoObject);
                    }
                }
                // These geometry objects of the source shape are what gets copied into the family.
                var geometryElementObjects = Utilities.GetGeometryObjects(shapeELEMENT);

                Material MaterialInFamilyDoc;
                // Material replacement resolves a family-document material by name first, then
                // converts the geometry. Without it, geometry is copied unchanged.
                if (rhinoObject.IsReplaceMaterial == true)
                {

                    // By display colour, a missing material is created from the Rhino object and
                    // the document regenerated. rhinoObject.Material then points at this
                    // family-document material.
                    if (rhinoObject.ImportMaterialAs == ImportMaterialAs.By_Rhino_Display_Color)
                    {
                        var currentMaterialsInInstanceDoc_collector = new FilteredElementCollector(familyDoc);
                        var CurrentMaterailInInstance = currentMaterialsInInstanceDoc_collector.OfClass(typeof(RevitMaterial)).ToElements().Cast<RevitMaterial>().FirstOrDefault(m => m.Name == MaterialName);
                        if (CurrentMaterailInInstance == null)
                        {
                            MaterialInFamilyDoc = CreateNewMaterailFromRhino(familyDoc, rhinoObject, MaterialName);
                            rhinoObject.Material = MaterialInFamilyDoc;
                            familyDoc.Regenerate();
                        }
                        else
                        {
                            MaterialInFamilyDoc = CurrentMaterailInInstance;
                            rhinoObject.Material = CurrentMaterailInInstance;
                        }

                    }

                    else
                    {
                        // Otherwise a missing material is created from the name alone, and
                        // rhinoObject.Material is not updated.
                        var currentMaterialsInFamilyDoc_collector = new FilteredElementCollector(familyDoc);
                        var currentMaterialsInFamilyDoc = (from e in currentMaterialsInFamilyDoc_collector.OfClass(typeof(RevitMaterial))
                                                           select e).Cast<RevitMaterial>().ToList();
                        MaterialInFamilyDoc = currentMaterialsInFamilyDoc.Where(x => x.Name == MaterialName).FirstOrDefault();
                        if (MaterialInFamilyDoc == null)
                        {
                            MaterialInFamilyDoc = CreateRevitMaterailInFamilyDoc(familyDoc, MaterialName);
                        }

                    }

                    {
                        // Geometry is converted only when a material was resolved. Otherwise lst
                        // stays empty and objects ends up holding only the collected curves.
                        if (MaterialInFamilyDoc != null)
                        {
                            Transaction tranny2 = new Transaction(_doc);
                            // The familyDoc transaction is committed around LoadFamily and
                            // started again afterwards, before tranny2 starts.
                            tranny.Commit();
                            // A family document can't be loaded into a project while it has an
                            // open transaction. This early load is followed by a project
                            // regeneration in tranny2.
                            familyDoc.LoadFamily(_doc, familyOption);
                            tranny.Start();
                            tranny2.Start("Create The Family");

                            _doc.Regenerate();
                            tranny2.Commit();

                            // Meshes are rebuilt with the material and style, falling back to the
                            // original mesh when the rebuild returns null. Solids and other
                            // objects pass through. Curves are restyled and held apart when style
                            // replacement is on.
                            foreach (var geoIOBj in geometryElementObjects)
                            {
                                if (geoIOBj is Mesh)
                                {
                                    try
                                    {
                                        var m = geoIOBj as Mesh;
                                        Mesh m2 = Utilities.RecreateMeshWihtMaterial(m, MaterialInFamilyDoc.Id, graphicsStyle);
                                        if (m2 != null)
                                            lst.Add(m2);
                                        else
                                            lst.Add(geoIOBj);
                                        // Skips the other branches after a mesh is added. When the
                                        // rebuild throws, nothing is added, so that mesh is left
                                        // out.
                                        continue;

                                    }
                                    catch (Exception e)
                                    {
                                        string error = e.Message;
                                    }
                                }

                                else if (geoIOBj is Solid)
                                    lst.Add(geoIOBj);

                                else if (rhinoObject.IsReplaceGraphicsStyle == true && geoIOBj is Curve curve)
                                {
                                    if (graphicsStyle != null)
                                    {
                                        curve.SetGraphicsStyleId(graphicsStyle.Id);
                                    }

                                    curvesList.Add(curve);
                                }
                                else
                                {
                                    lst.Add(geoIOBj);
                                }

                            }
                        }

                        // The converted list replaces objects; curves are appended below.
                        objects = lst;

                    }


                }
                else
                {

                    // Without material replacement every object is kept as-is, except curves under
                    // style replacement, which are restyled and collected separately.
                    foreach (var geoIOBj in geometryElementObjects)
                    {

                        if (rhinoObject.IsReplaceGraphicsStyle == true && geoIOBj is Curve curve)
                        {
                            if (graphicsStyle != null)
                            {
                                curve.SetGraphicsStyleId(graphicsStyle.Id);
                            }
                            curvesList.Add(curve);
                        }
                        else
                        {
                            objects.Add(geoIOBj);
                        }
                    }
                }



                if (curvesList.Count > 0)
                {
                    // Curves go after the other objects in the list passed to the DirectShape.
                    objects.AddRange(curvesList);
                }
                // If any solid exists, only the first becomes the family's geometry, and meshes,
                // further solids and curves are not added. With no solid, everything goes into one
                // DirectShape.
                var solid = objects.Where(x => x != null).Where(x => x is Solid).ToList().Cast<Solid>().FirstOrDefault();
                Element ele = null;

                if (solid != null)
                {
                    ele = FreeFormElement.Create(familyDoc, solid);
                    // The free-form element gets the family material named MaterialName when one
                    // exists, whether or not material replacement was requested.
                    var matParam = ele.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                    if (matParam != null)
                    {
                        {
                            string MaterailName = MaterialName;
                            var currentMaterialsInInstanceDoc_collector = new FilteredElementCollector(familyDoc);
                            var currentMaterialsInInstanceDoc = (from e in currentMaterialsInInstanceDoc_collector.OfClass(typeof(RevitMaterial))
                                                                 select e).Cast<RevitMaterial>().ToList();
                            var CurrentMaterailInInstance = currentMaterialsInInstanceDoc.Where(x => x.Name == MaterailName).FirstOrDefault();
                            if (CurrentMaterailInInstance != null)
                            {
                                matParam.Set(CurrentMaterailInInstance.Id);
                            }
                        }
                    }
                }
                else
                {
                    DirectShape shape6;
                    // The category id is built directly from the long value passed in.
                    shape6 = DirectShape.CreateElement(familyDoc, new ElementId(category));
                    shape6.SetShape(objects);
                    ele = shape6;
                }



                // Regenerating first makes the element's geometry and bounding box reflect what
                // was just created.
                familyDoc.Regenerate();
                var geometry = ele.get_Geometry(new Options());

                BoundingBoxXYZ bounds = geometry.GetBoundingBox();

                double maxX = bounds.Max.X;
                double centerX = (bounds.Max.X + bounds.Min.X) / 2.0;

                double maxY = bounds.Max.Y;
                double centerY = (bounds.Max.Y + bounds.Min.Y) / 2.0;

                // Calculate the height (heigh       t) of the BoundingBoxXYZ
                double height = bounds.Max.Z - bounds.Min.Z;

                if (Math.Abs(bounds.Max.Z + bounds.Min.Z) > 0.001)
                {
                    // If the Maximum Point Value != -Minimum Point Value

                    double maxZ;
                    maxZ = bounds.Max.Z;
                }

                // Moves the element so its box centre in X and Y and its bottom in Z sit at the
                // origin. For example, Min (2,4,1) and Max (6,10,5) give D (4,7,3) and a move of
                // (-4,-7,-1), so the new box runs from (-2,-3,0) to (2,3,4).
                XYZ D = (bounds.Max + bounds.Min) / 2;
                ElementTransformUtils.MoveElement(familyDoc, ele.Id, new RevitXYZ(0, 0, 0) - new RevitXYZ(D.X, D.Y, bounds.Min.Z));

                var referencePlanes4 = new FilteredElementCollector(familyDoc)
                                                                 .OfClass(typeof(ReferencePlane))
                                                                 .Cast<ReferencePlane>()
                                                                 .ToList();
                familyDoc.Regenerate();
                // The transaction is committed before saving, since a document can't be saved with
                // an open transaction.
                tranny.Commit();

                // The file is named from NewFamilyName, which holds the unsuffixed name, and
                // overwrites any earlier file of that name.
                var wayMorph = Path.Combine(Path.GetTempPath(), $"{rhinoObject.NewFamilyName}.rfa");
                var newFamPathAsAdaptive = wayMorph;

                SaveAsOptions saveOptions8 = new SaveAsOptions { OverwriteExistingFile = true };

                // After SaveAs the family document is bound to this file, so the later Save calls
                // write here.
                familyDoc.SaveAs(newFamPathAsAdaptive, saveOptions8);

                FamilyManager mgr17 = familyDoc.FamilyManager;
                Transaction preservedTransaction = new Transaction(familyDoc, "add Param");

                preservedTransaction.Start();

                // The type takes the unsuffixed name, which the planting branch uses to find the
                // nested symbol.
                mgr17.NewType(secondfanilyName);
                if (builtInCategory == BuiltInCategory.OST_Planting)
                {
                    // For planting, the height measured above is written to the family's generic
                    // model height.
                    FamilyParameter adaptiveParam = mgr17.get_Parameter(BuiltInParameter.GENERIC_MODEL_HEIGHT);
                    mgr17.Set(adaptiveParam, height);
                }
                familyDoc.Regenerate();


                preservedTransaction.Commit();

                familyDoc.Save();

                // Loads the saved family into the project. This load's result is the family
                // renamed and searched for symbols below.
                Family family2 = familyDoc.LoadFamily(_doc, familyOption);
                Transaction renameTransaction = new Transaction(_doc, "Create The Family"); // Start a new transaction for renaming

                renameTransaction.Start();
                // For planting the name gains "_Mass"; for other categories it matches the
                // requested name.
                family2.Name = newFamilyName; // Set the new name for the family
                renameTransaction.Commit();

                FamilySymbol fs = null;
                // Takes the first enumerated symbol of the loaded family, which is the result for
                // categories other than planting.
                foreach (ElementId id_f_symbol in family2.GetFamilySymbolIds())
                {
                    fs = _doc.GetElement(id_f_symbol) as FamilySymbol;
                    break;
                }

                familyDoc.Save();
                familyDoc.Close();


                // Opens the loaded family again so that, for planting, it can be nested. For other
                // categories the document is closed unused.
                var openedInstanceFamDoc = _doc.EditFamily(family2);
                if (builtInCategory == BuiltInCategory.OST_Planting)
                {

                    // The outer family is saved to the same temp path as the inner one, whose
                    // document is already closed.
                    var wayAdaptive = Path.Combine(Path.GetTempPath(), $"{secondfanilyName}.rfa");
                    RevitDocument AdaptiveFamilyDoc = _uiApp.Application.NewFamilyDocument(templatePath);

                    // The inner family is nested into a fresh document made from the same
                    // template.
                    openedInstanceFamDoc.LoadFamily(AdaptiveFamilyDoc);
                    openedInstanceFamDoc.Close(false);

                    saveOptions8.OverwriteExistingFile = true;
                    AdaptiveFamilyDoc.SaveAs(wayAdaptive, saveOptions8);

                    // The outer family is loaded once before it holds an instance. The load at 374
                    // replaces this value and is the one used.
                    var loaded_family232 = AdaptiveFamilyDoc.LoadFamily(_doc, familyOption);
                    Transaction preservedTransaction2 = new Transaction(AdaptiveFamilyDoc);
                    preservedTransaction2.Start("add Param22");
                    FilteredElementCollector trac2233 = new FilteredElementCollector(AdaptiveFamilyDoc);

                    // The nested type is found by its unsuffixed name and activated, since Revit
                    // requires an active symbol before placing an instance. It is placed at the
                    // origin, where the geometry's base centre was moved.
                    var f33iii = trac2233.OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList().Where(x => x.Name == secondfanilyName).FirstOrDefault();
                    f33iii.Activate();
                    AdaptiveFamilyDoc.FamilyCreate.NewFamilyInstance(XYZ.Zero, f33iii, StructuralType.NonStructural);

                    FamilyManager mgr1723 = AdaptiveFamilyDoc.FamilyManager;


                    // The outer family gets the same height as the inner one.
                    FamilyParameter adaptiveParam27 = mgr1723.get_Parameter(BuiltInParameter.GENERIC_MODEL_HEIGHT);
                    mgr1723.Set(adaptiveParam27, height);

                    AdaptiveFamilyDoc.Regenerate();


                    preservedTransaction2.Commit();
                    AdaptiveFamilyDoc.Save();

                    loaded_family232 = AdaptiveFamilyDoc.LoadFamily(_doc, familyOption);

                    // Searches the reloaded outer family's symbols for the unsuffixed name. If
                    // none matches, fs is the last symbol enumerated.
                    foreach (ElementId ide in loaded_family232.GetFamilySymbolIds())
                    {
                        fs = _doc.GetElement(ide) as FamilySymbol;
                        if (fs.Name == secondfanilyName)
                            break;
                    }

                    Transaction transaction44 = new Transaction(_doc, "Create The Family");

                    transaction44.Start();
                    // Removes the "_Mass" family from the project, leaving the outer family with
                    // its own nested copy.
                    _doc.Delete(family2.Id);

                    transaction44.Commit();

                    AdaptiveFamilyDoc.Close();

                }

                else
                {
                    // Categories other than planting return here, so the material update below is
                    // reached only for planting.
                    openedInstanceFamDoc.Close(false);
                    return fs;
                }

                // Replaces the family-document material set earlier with the material
                // FindMaterialByName returns for the same name, when it returns one.
                var Material2 = FindMaterialByName(MaterialName);

                if (Material2 != null)
                {
                    rhinoObject.Material = Material2;

                }
                return fs;

            }
            catch (Exception ex)
            {
                // Any exception is swallowed and yields null, the same result as a name clash, so
                // callers cannot tell the two apart.
                string error = ex.Message;

                return null; ;

            }

        }
    }


}
