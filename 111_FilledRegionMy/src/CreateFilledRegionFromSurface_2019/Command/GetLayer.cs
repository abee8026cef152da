/*
 * Returns one material per layer of a wall or floor type's compound structure, in layer order. A
 * layer without its own material falls back, in turn, to the subcategory material for the layer's
 * function, then the category's own material, then a material named by Data.DefaultMaterialName,
 * which is created if absent. Any host type that is not a FloorType is looked up under the wall
 * categories.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FilledRegionMy.Common;

namespace CreateFilledRegionFromSurface_2019.Command
{
    public class GetLayer
    {
        public static IList<Material> MaterialList(Document document, ElementType elemType)
        {
            Material              material      = null;
            IList<Material>       materialList  = new List<Material>();
            HostObjAttributes     att           = elemType as HostObjAttributes;
            // Only host-object types carry a compound structure, so any other element type gives
            // an empty list.
            if (att == null) return materialList;
            var  compStr = att.GetCompoundStructure();
            // A host type without layers returns null here and also yields an empty list.
            if (compStr == null) return materialList;
            var  categor = document.Settings.Categories;
            var  bic     = (att is FloorType ? BuiltInCategory.OST_Floors : BuiltInCategory.OST_Walls);
            foreach (CompoundStructureLayer layer in compStr.GetLayers())
            {
                material = document.GetElement(layer.MaterialId) as Material;
                if (material == null)
                {
                    MaterialFunctionAssignment matFunction = layer.Function;
                    switch (matFunction)
                    {
                        // Membrane and Structure both map to the Structure subcategory. Functions
                        // not listed leave material null and drop through to the category fallback
                        // below.
                        case MaterialFunctionAssignment.Insulation:
                            material = categor[bic.Equals(BuiltInCategory.OST_Floors) ? BuiltInCategory.OST_FloorsInsulation :
                                                                                        BuiltInCategory.OST_WallsInsulation].Material;
                            break;
                        case MaterialFunctionAssignment.Membrane:
                            material = categor[bic.Equals(BuiltInCategory.OST_Floors) ? BuiltInCategory.OST_FloorsStructure :
                                                                                        BuiltInCategory.OST_WallsStructure].Material;
                            break;
                        case MaterialFunctionAssignment.Structure:
                            material = categor[bic.Equals(BuiltInCategory.OST_Floors) ? BuiltInCategory.OST_FloorsStructure :
                                                                                        BuiltInCategory.OST_WallsStructure].Material;
                            break;
                        case MaterialFunctionAssignment.Finish1:
                            material = categor[bic.Equals(BuiltInCategory.OST_Floors) ? BuiltInCategory.OST_FloorsFinish1 :
                                                                                        BuiltInCategory.OST_WallsFinish1].Material;
                            break;
                        case MaterialFunctionAssignment.Finish2:
                            material = categor[bic.Equals(BuiltInCategory.OST_Floors) ? BuiltInCategory.OST_FloorsFinish2 :
                                                                                        BuiltInCategory.OST_WallsFinish2].Material;
                            break;
                        case MaterialFunctionAssignment.Substrate:
                            material = categor[bic.Equals(BuiltInCategory.OST_Floors) ? BuiltInCategory.OST_FloorsSubstrate :
                                                                                        BuiltInCategory.OST_WallsSubstrate].Material;
                            break;
                    }

                    // Reached when a subcategory has no material set or the function was not
                    // listed; the parent category's material is used.
                    if (material == null)
                    {
                        var category = categor[bic];
                        material = category.Material;
                    }

                    if (material == null)
                    {
                        // Once the default material exists, this name lookup finds it on later
                        // layers and later calls, so it is created only once per document.
                        material = new FilteredElementCollector(document).OfClass(typeof(Material)).Cast<Material>()
                                                                         .FirstOrDefault(x => x.Name.Equals(Data.DefaultMaterialName));

                        if (material == null)
                        {
                            // Opens its own transaction, so this path only works while no other
                            // transaction is open on the document.
                            using (Transaction tr = new Transaction(document))
                            {
                                tr.Start(" Create a material for typeFilledRegion.");
                                // Prefers a fill pattern with the same name as the default
                                // material, else the first fill pattern in the document.
                                var pattenElement = new FilteredElementCollector(document)
                                                    .OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault(x => x.Name.Equals(Data.DefaultMaterialName))
                                                    ?? new FilteredElementCollector(document).OfClass(typeof(FillPatternElement)).Cast<FillPatternElement>().FirstOrDefault();
                                var materialId = Material.Create(document, Data.DefaultMaterialName);
                                material = document.GetElement(materialId) as Material;
                                material.SurfaceBackgroundPatternId = pattenElement.Id;
                                material.SurfaceBackgroundPatternColor = new Color(255, 255, 255);
                                material.SurfaceForegroundPatternId = pattenElement.Id;
                                material.SurfaceForegroundPatternColor = new Color(255, 255, 255);
                                tr.Commit();
                            } 
                        }
                    }
                }
                // The add runs on every iteration, whichever fallback applied, so the list length
                // equals the layer count.
                materialList.Add(material);
            }
            return materialList;
        }
    }
}
