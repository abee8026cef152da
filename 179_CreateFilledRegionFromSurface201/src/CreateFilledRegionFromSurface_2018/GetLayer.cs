/*
 * Lists the material of each layer in a floor's compound structure, in layer order, with one entry
 * per layer. Where a layer has no usable material, it falls back to the material of a built-in
 * category chosen by the layer's function, and then to the material of the Floors category.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace CreateFilledRegionFromSurface_2018
{
    public class GetLayer
    {
        public static IList<Material> floorMaterialList(Document document, Floor f)
        {
            IList<Material> materList = new List<Material>();
            CompoundStructure x = f.FloorType.GetCompoundStructure();
            // A floor type with no compound structure yields an empty list.
            if (x == null) return materList;

            Categories cats = document.Settings.Categories;
            Material genericCat = cats[BuiltInCategory.OST_Floors].Material;

            foreach (CompoundStructureLayer layer in x.GetLayers())
            {
                // When the layer's material id does not give a Material element, GetElement or the
                // cast yields null and the fallback below applies.
                Material materialType = document.GetElement(layer.MaterialId) as Material;
                if (materialType == null)
                {
                    // Each listed function maps to a fixed built-in category whose material is
                    // used; any other function leaves the value null.
                    switch (layer.Function)
                    {
                        case MaterialFunctionAssignment.Finish1:
                            materialType = cats[(BuiltInCategory)(-2000604)].Material;
                            break;
                        case MaterialFunctionAssignment.Finish2:
                            materialType = cats[(BuiltInCategory)(-2000605)].Material;
                            break;
                        case MaterialFunctionAssignment.Membrane:
                            materialType = cats[(BuiltInCategory)(-2000600)].Material;
                            break;
                        case MaterialFunctionAssignment.Structure:
                            materialType = cats[(BuiltInCategory)(-2000601)].Material;
                            break;
                        case MaterialFunctionAssignment.Substrate:
                            materialType = cats[(BuiltInCategory)(-2000603)].Material;
                            break;
                        case MaterialFunctionAssignment.Insulation:
                            materialType = cats[(BuiltInCategory)(-2000602)].Material;
                            break;
                    }
                    // The Floors category's material is the last fallback, and if it is unset too,
                    // the entry added is null.
                    if (materialType == null)
                        materialType = genericCat;
                }
                materList.Add(materialType as Material);
            }
            return materList;
        }
    }
}
