/*
 * Applies materials and line styles to the Revit elements built for an imported Rhino object, and
 * creates the materials and styles this needs. ApplyMaterialAndStyle first resolves a material,
 * either found by name or built from the Rhino display colour by CreateNewMaterailFromRhino. For
 * each shape it then sets the element's material parameter or rebuilds its meshes, solids and
 * curves as new DirectShape elements. Rebuilt originals are deleted, and their ids in
 * rhinoObject.Shapes are swapped for the new ones, only after every shape is processed. All of
 * this runs in one transaction on _doc, which is briefly committed around each solid conversion.
 * Ok forwards a dialog close to ApplyChanges.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using InsertCivilData.Common;
using InsertCivilData.Entities.Views.Misc.Components;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using RhinoImport.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using Autodesk.Revit.Attributes;
using RhinoGeometry = Rhino.Geometry;
using Category = Autodesk.Revit.DB.Category;
using Document = Autodesk.Revit.DB.Document;
using Autodesk.Revit.DB.Visual;
using Surface = Autodesk.Revit.DB.Architecture.TopographySurface;
using UnitUtils = Autodesk.Revit.DB.UnitUtils;
using System.Xml.Linq;
using ZipFile = System.IO.Compression.ZipFile;
namespace InsertCivilData.Entities.Views.ExternalCivilDataViewNS.MVVM.VIewModel
{
    internal partial class ExternalCivilDataViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Runs inside one transaction on _doc, started here, committed and restarted around each
        /// solid conversion, and committed at the end after the deletions. The FamilyInstance and
        /// TopographySurface parameter paths read material.Id directly, so they rely on a material
        /// having been resolved.
        /// </summary>
        private void ApplyMaterialAndStyle(RhinoObject rhinoObject, string MaterialName)
        {
            Autodesk.Revit.DB.Material material;
            // Ids of original elements whose geometry was rebuilt; one id can be added several
            // times, once per mesh, solid or curve group taken from that element.
            List<ElementId> replacedIds = new List<ElementId>();
            // Ids of the DirectShapes built to replace them; they are appended to
            // rhinoObject.Shapes only after the final commit.
            List<ElementId> createdIds = new List<ElementId>();
            Transaction transaction = new Transaction(_doc, "[transaction name]");
            transaction.Start();

            // Display-colour mode reuses a material of the same name if the document has one, so
            // objects of the same colour share one material; other modes keep whatever material
            // the Rhino object already holds, which may be null.
            if (rhinoObject.ImportMaterialAs == ImportMaterialAs.By_Rhino_Display_Color)
            {
                Autodesk.Revit.DB.Material existingMaterial = new FilteredElementCollector(_doc)
                    .OfClass(typeof(Autodesk.Revit.DB.Material))
                    .ToElements()
                    .Cast<Autodesk.Revit.DB.Material>()
                    .FirstOrDefault(m => m.Name == MaterialName);
                if (existingMaterial == null)
                {
                    // When the document is not modifiable, the new material gets its own
                    // transaction; otherwise it is created inside the transaction already open.
                    if (!_doc.IsModifiable)
                    {
                        Transaction materialTransaction = new Transaction(_doc);
                        materialTransaction.Start("[transaction name]");
                        material = CreateNewMaterailFromRhino(_doc, rhinoObject, MaterialName);
                        rhinoObject.Material = material;
                        _doc.Regenerate();
                        materialTransaction.Commit();
                    }
                    else
                    {
                        material = CreateNewMaterailFromRhino(_doc, rhinoObject, MaterialName);
                        rhinoObject.Material = material;
                        _doc.Regenerate();
                    }
                }
                else
                {
                    material = existingMaterial;
                    rhinoObject.Material = existingMaterial;
                }
            }
            else
            {
                material = rhinoObject.Material;
            }

            foreach (ElementId shapeId in rhinoObject.Shapes)
            {
                Element element = _doc.GetElement(shapeId);

                // DirectShapes are rebuilt only when the object was not imported as a family;
                // family placements go through the FamilyInstance branch below.
                if (element is DirectShape && !rhinoObject.ImportAsFamily)
                {
                    GeometryElement geometry = element.get_Geometry(new Options());
                    // Mesh and solid rebuilding is skipped for the excluded category; the geometry
                    // read here is enumerated again below for curves.
                    if ((rhinoObject.IsReplaceMaterial || rhinoObject.IsReplaceGraphicsStyle) && rhinoObject.Category != "[excluded category]")
                    {
                        foreach (GeometryObject geometryObject in geometry)
                        {
                            if (geometryObject is Mesh mesh)
                            {
                                // An exception while rebuilding one mesh is swallowed, and only
                                // that mesh is skipped.
                                try
                                {
                                    // With no material the mesh is rebuilt with InvalidElementId,
                                    // and a null graphics style is passed when the object has
                                    // none.
                                    ElementId materialId = ElementId.InvalidElementId;
                                    if (material != null)
                                    {
                                        materialId = material.Id;
                                    }
                                    GraphicsStyle graphicsStyle = null;
                                    if (rhinoObject.GraphicsStyle != null)
                                    {
                                        graphicsStyle = rhinoObject.GraphicsStyle;
                                    }
                                    Mesh newMesh = Utilities.RecreateMeshWihtMaterial(mesh, materialId, graphicsStyle);
                                    if (newMesh == null)
                                    {
                                        // A null result skips this mesh, so the original element
                                        // survives unless another piece of it was rebuilt.
                                        continue;
                                    }
                                    // The target category is the CategoriesList entry whose Name
                                    // equals the object's RevitCategory.
                                    BuiltInCategory builtInCategory = CategoriesList.Where(x => x.Name == rhinoObject.RevitCategory).FirstOrDefault().BuildInCategory;
                                    DirectShape directShape = DirectShape.CreateElement(_doc, new ElementId(builtInCategory));
                                    List<GeometryObject> shapeGeometry = new List<GeometryObject>();
                                    shapeGeometry.Add(newMesh);
                                    directShape.SetShape(shapeGeometry);
                                    // The original is only recorded here; deletion waits until
                                    // every shape has been processed.
                                    replacedIds.Add(element.Id);
                                    createdIds.Add(directShape.Id);
                                    _doc.Regenerate();
                                }
                                catch (Exception)
                                {
                                }
                            }
                            else if (geometryObject is Solid solid)
                            {
                                // Solids with zero surface area are ignored.
                                if (solid.SurfaceArea > 0d)
                                {
                                    // The Mass category is passed to the conversion helper; it is
                                    // looked up by BuiltInCategory, not from the object's own
                                    // category.
                                    BuiltInCategory massCategory = CategoriesList.Where(x => x.BuildInCategory == BuiltInCategory.OST_Mass).FirstOrDefault().BuildInCategory;
                                    Category category = _doc.Settings.Categories[massCategory];
                                    // The outer transaction is closed before AppLyMaterilaToSolid
                                    // and restarted after it returns, so the helper runs while no
                                    // transaction started here is open on _doc.
                                    transaction.Commit();
                                    ElementId materialId = ElementId.InvalidElementId;
                                    if (material != null)
                                    {
                                        materialId = material.Id;
                                    }
                                    GraphicsStyle graphicsStyle = null;
                                    if (rhinoObject.GraphicsStyle != null)
                                    {
                                        graphicsStyle = rhinoObject.GraphicsStyle;
                                    }
                                    List<Solid> solids = Utilities.AppLyMaterilaToSolid(_doc, solid, materialId, graphicsStyle, category);
                                    if (solids == null)
                                    {
                                        continue;
                                    }
                                    // Reopened before the DirectShape is created, because creating
                                    // elements requires an open transaction.
                                    transaction.Start();
                                    List<GeometryObject> shapeGeometry = new List<GeometryObject>();
                                    shapeGeometry.AddRange(solids);
                                    BuiltInCategory builtInCategory = CategoriesList.Where(x => x.Name == rhinoObject.RevitCategory).FirstOrDefault().BuildInCategory;
                                    DirectShape directShape = DirectShape.CreateElement(_doc, new ElementId(builtInCategory));
                                    directShape.SetShape(shapeGeometry);
                                    _doc.Regenerate();
                                    replacedIds.Add(element.Id);
                                    createdIds.Add(directShape.Id);
                                }
                            }
                        }
                    }

                    // Curves are handled whenever the style is replaced, even for the excluded
                    // category; all curves of one element go into a single new DirectShape.
                    if (rhinoObject.IsReplaceGraphicsStyle)
                    {
                        List<GeometryObject> curves = new List<GeometryObject>();
                        foreach (GeometryObject geometryObject in geometry)
                        {
                            if (geometryObject is Curve curve)
                            {
                                // This path requires rhinoObject.GraphicsStyle to be set, because
                                // its Id is read with no null check.
                                curve.SetGraphicsStyleId(rhinoObject.GraphicsStyle.Id);
                                curves.Add(curve);
                            }
                        }
                        // An element with no curves gets no curve DirectShape and is not marked
                        // for deletion by this step.
                        if (curves.Count > 0)
                        {
                            BuiltInCategory builtInCategory = CategoriesList.Where(x => x.Name == rhinoObject.RevitCategory).FirstOrDefault().BuildInCategory;
                            DirectShape directShape = DirectShape.CreateElement(_doc, new ElementId(builtInCategory));
                            directShape.SetShape(curves);
                            _doc.Regenerate();
                            replacedIds.Add(element.Id);
                            createdIds.Add(directShape.Id);
                        }
                    }
                }

                // Family instances take the material through their material parameter when it
                // exists and is writable; otherwise their geometry is rebuilt as DirectShapes,
                // much as above.
                if (element is FamilyInstance && rhinoObject.IsReplaceMaterial)
                {
                    Parameter materialParameter = element.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                    if (materialParameter != null && !materialParameter.IsReadOnly)
                    {
                        // Requires a non-null material.
                        materialParameter.Set(material.Id);
                    }
                    else
                    {
                        GeometryElement geometry = element.get_Geometry(new Options());
                        if (rhinoObject.Category != "[excluded category]")
                        {
                            foreach (GeometryObject geometryObject in geometry)
                            {
                                if (geometryObject is Mesh mesh)
                                {
                                    try
                                    {
                                        // Unlike the DirectShape path, material.Id and the
                                        // graphics style are passed as they are, so a material
                                        // must be set here.
                                        Mesh newMesh = Utilities.RecreateMeshWihtMaterial(mesh, material.Id, rhinoObject.GraphicsStyle);
                                        if (newMesh == null)
                                        {
                                            continue;
                                        }
                                        BuiltInCategory builtInCategory = CategoriesList.Where(x => x.Name == rhinoObject.RevitCategory).FirstOrDefault().BuildInCategory;
                                        DirectShape directShape = DirectShape.CreateElement(_doc, new ElementId(builtInCategory));
                                        List<GeometryObject> shapeGeometry = new List<GeometryObject>();
                                        shapeGeometry.Add(newMesh);
                                        directShape.SetShape(shapeGeometry);
                                        replacedIds.Add(element.Id);
                                        createdIds.Add(directShape.Id);
                                        _doc.Regenerate();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                                else if (geometryObject is Solid solid)
                                {
                                    // Solids here are converted without the zero-surface-area
                                    // check used on the DirectShape path.
                                    BuiltInCategory massCategory = CategoriesList.Where(x => x.BuildInCategory == BuiltInCategory.OST_Mass).FirstOrDefault().BuildInCategory;
                                    Category category = _doc.Settings.Categories[massCategory];
                                    // Same commit, convert and restart sequence as the DirectShape
                                    // solid path.
                                    transaction.Commit();
                                    ElementId materialId = ElementId.InvalidElementId;
                                    if (material != null)
                                    {
                                        materialId = material.Id;
                                    }
                                    GraphicsStyle graphicsStyle = null;
                                    if (rhinoObject.GraphicsStyle != null)
                                    {
                                        graphicsStyle = rhinoObject.GraphicsStyle;
                                    }
                                    List<Solid> solids = Utilities.AppLyMaterilaToSolid(_doc, solid, materialId, graphicsStyle, category);
                                    if (solids == null)
                                    {
                                        continue;
                                    }
                                    transaction.Start();
                                    List<GeometryObject> shapeGeometry = new List<GeometryObject>();
                                    shapeGeometry.AddRange(solids);
                                    BuiltInCategory builtInCategory = CategoriesList.Where(x => x.Name == rhinoObject.RevitCategory).FirstOrDefault().BuildInCategory;
                                    DirectShape directShape = DirectShape.CreateElement(_doc, new ElementId(builtInCategory));
                                    directShape.SetShape(shapeGeometry);
                                    _doc.Regenerate();
                                    replacedIds.Add(element.Id);
                                    createdIds.Add(directShape.Id);
                                }
                            }
                        }
                    }
                }

                // Topography surfaces only have their material parameter set; their geometry is
                // never rebuilt.
                if (element is TopographySurface && rhinoObject.IsReplaceMaterial)
                {
                    Parameter materialParameter = element.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM);
                    if (materialParameter != null && !materialParameter.IsReadOnly)
                    {
                        materialParameter.Set(material.Id);
                    }
                }
            }

            // Distinct prevents deleting the same element twice; an element rebuilt from two
            // meshes and a curve group appears three times in replacedIds but is deleted once.
            // Shapes is changed only here, after the loop that enumerates it.
            foreach (ElementId replacedId in replacedIds.Distinct().ToList())
            {
                _doc.Delete(replacedId);
                rhinoObject.Shapes.Remove(replacedId);
            }
            // Deletions and new DirectShapes are committed together; the new ids are added
            // afterwards, so Shapes ends with the surviving originals followed by the
            // replacements.
            transaction.Commit();
            rhinoObject.Shapes.AddRange(createdIds);
        }

        /// <summary>
        /// Creates a subcategory of Lines named after the Rhino object's graphics style and returns
        /// its projection style; returns null when the object has no style or when any step throws.
        /// </summary>
        public GraphicsStyle CreateNewGraphicsStyle(Document doc, RhinoObject rhinoObject)
        {
            if (rhinoObject.GraphicsStyle == null)
            {
                return null;
            }
            try
            {
                Categories categories = doc.Settings.Categories;
                Category linesCategory = categories[BuiltInCategory.OST_Lines];
                Category subcategory = categories.NewSubcategory(linesCategory, rhinoObject.GraphicsStyle.Name);
                return subcategory.GetGraphicsStyle(GraphicsStyleType.Projection);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the material with the given name, creating a bare one with no colour or
        /// appearance only when none exists; the caller must have a transaction open on doc.
        /// </summary>
        public Autodesk.Revit.DB.Material CreateRevitMaterailInFamilyDoc(Document doc, string MaterialName)
        {
            List<Autodesk.Revit.DB.Material> materials = new FilteredElementCollector(doc)
                .OfClass(typeof(Autodesk.Revit.DB.Material))
                .Cast<Autodesk.Revit.DB.Material>()
                .ToList();
            Autodesk.Revit.DB.Material existingMaterial = materials.Where(x => x.Name == MaterialName).FirstOrDefault();
            if (existingMaterial != null)
            {
                return existingMaterial;
            }
            ElementId materialId = Autodesk.Revit.DB.Material.Create(doc, MaterialName);
            Autodesk.Revit.DB.Material material = (Autodesk.Revit.DB.Material)doc.GetElement(materialId);
            doc.Regenerate();
            return material;
        }

        /// <summary>
        /// Returns an existing material of that name unchanged; otherwise creates one coloured from
        /// RhinoDisplayColor and tries to give it an appearance asset copied from another material.
        /// </summary>
        public Autodesk.Revit.DB.Material CreateNewMaterailFromRhino(Document doc, RhinoObject rhinoObject, string MaterialName)
        {
            // Taken before creation, so it holds only pre-existing materials; it is reused below
            // as the pool of candidate appearance assets.
            List<Autodesk.Revit.DB.Material> materials = new FilteredElementCollector(doc)
                .OfClass(typeof(Autodesk.Revit.DB.Material))
                .Cast<Autodesk.Revit.DB.Material>()
                .ToList();
            Autodesk.Revit.DB.Material existingMaterial = materials.Where(x => x.Name == MaterialName).FirstOrDefault();
            if (existingMaterial != null)
            {
                return existingMaterial;
            }

            ElementId materialId = Autodesk.Revit.DB.Material.Create(doc, MaterialName);
            Autodesk.Revit.DB.Material material = (Autodesk.Revit.DB.Material)doc.GetElement(materialId);
            // Sets the shading colour from the Rhino RGB values; alpha is not carried over.
            material.Color = new Autodesk.Revit.DB.Color(rhinoObject.RhinoDisplayColor.R, rhinoObject.RhinoDisplayColor.G, rhinoObject.RhinoDisplayColor.B);
            doc.Regenerate();

            AppearanceAssetElement appearanceAsset = material.Document.GetElement(material.AppearanceAssetId) as AppearanceAssetElement;
            // A copied appearance asset is sought only when the material has none of its own.
            if (appearanceAsset == null)
            {
                try
                {
                    using (AppearanceAssetEditScope editScope = new AppearanceAssetEditScope(doc))
                    {
                        foreach (Autodesk.Revit.DB.Material otherMaterial in materials)
                        {
                            if (otherMaterial.AppearanceAssetId != ElementId.InvalidElementId)
                            {
                                AppearanceAssetElement candidateAsset = doc.GetElement(otherMaterial.AppearanceAssetId) as AppearanceAssetElement;
                                // Each candidate is opened in the edit scope only to inspect it,
                                // and the scope is cancelled before moving on, so no candidate is
                                // changed.
                                Asset candidateEditable = editScope.Start(candidateAsset.Id);
                                AssetPropertyDoubleArray4d candidateColor = candidateEditable.FindByName("[color property]") as AssetPropertyDoubleArray4d;
                                // The first candidate that has a colour property and is not the
                                // excluded asset is duplicated under a name built from the display
                                // colour.
                                if (candidateColor != null && candidateAsset.Name != "[excluded appearance asset]")
                                {
                                    appearanceAsset = candidateAsset.Duplicate("[appearance name prefix]" + rhinoObject.GetColorName(rhinoObject.RhinoDisplayColor) + "[appearance name suffix]");
                                    editScope.Cancel();
                                    break;
                                }
                                editScope.Cancel();
                            }
                        }

                        // If no candidate qualified, appearanceAsset is still null here; the
                        // resulting exception is absorbed by the catch, and the material is
                        // returned with its shading colour only.
                        Asset editableAsset = editScope.Start(appearanceAsset.Id);
                        AssetPropertyDoubleArray4d colorProperty = editableAsset.FindByName("[color property]") as AssetPropertyDoubleArray4d;
                        // Copies the material's shading colour into the duplicate, so shaded and
                        // rendered colours agree.
                        colorProperty.SetValueAsColor(material.Color);
                        editScope.Commit(true);
                        // Assigned after the scope commits, so the material points at the edited
                        // duplicate.
                        material.AppearanceAssetId = appearanceAsset.Id;
                    }
                }
                catch (Exception)
                {
                }
            }
            return material;
        }

        /// <summary>
        /// Close handler: applies changes with the dialog passed on and the other three arguments
        /// set to null, false and null.
        /// </summary>
        private void Ok(ICloseable obj)
        {
            ApplyChanges(obj, null, false, null);
        }
    }

   
}
