using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using CreateFilledRegionFromSurface_2019.Command;
using FilledRegionMy.Common;

namespace FilledRegionMy.Factories
{
    /// <summary>
    /// Finds or creates a filled-region type for a wall, floor or material. Lookups run from the
    /// strictest match to name-only, and a new type is built only when none of them hits.
    /// </summary>
    public static class FilledRegionTypeFactory
    {
        /// <summary>
        /// Reset by each Create call and read by every helper, so the helpers are only valid after
        /// a Create has set it. Overlapping calls on different documents would overwrite it.
        /// </summary>
        private static Document doc;

        /// <summary>
        /// Generates FilledRegionType for Floor or Wall.
        /// </summary>
        /// <param name="elemType">ElementType can be FloorType or WallType.</param>
        /// <param name="side">Side: Exterior or Interior.</param>
        /// <param name="isAllertMessageNeeded">returns true if the FilledRegionType was found only by a fallback search. This is allert condition.</param>
        /// <returns>FilledRegionType.</returns>
        public static FilledRegionType Create(ElementType elemType, Side side, out bool isAllertMessageNeeded)
        {
            doc = elemType.Document;
            // For a side, First() and Last() throw when the type yields no materials, so that case
            // has to be excluded before calling.
            List<Material> materials = GetLayer.MaterialList(doc, elemType).ToList();

            //select layer by defining material, if side is Exterior - finding first material in MaterialIdArray else last material in MaterialIdArray
            Material mat = side.Equals(Side.Exterior) ? materials.First() : materials.Last();

            isAllertMessageNeeded = false;

            // string side, which depends of Exterior or Interior side
            string nEng = side.Equals(Side.Exterior) ? "E" : "I";

            // The name to look for is the type name plus a side letter, e.g. type "Slab200" on the
            // exterior gives "Slab200E".
            string id = elemType.Name + nEng;

            // Order matters: stored element id and side, then name plus assembly code, then name
            // alone (which raises the alert flag), then a new type, tagged with the kind of the
            // element type.
            return FindByFilledregiontypeId(elemType.Id, side)
                   ?? FindByMaterialName(id, mat)
                   ?? FindByMaterialName(id, ref isAllertMessageNeeded)
                   ?? FindByMaterialName(elemType, mat,
                       elemType is ToposolidType ? ParentType.Toposolid
                       : elemType is FloorType ? ParentType.Floor
                       : ParentType.Wall, side);
        }
        
        /// <summary>
        /// Generates FilledRegionType for Material.
        /// </summary>
        /// <param name="material">Material.</param>
        /// <param name="isAllertMessageNeeded">returns true if the FilledRegionType was found only by a fallback search. This is allert condition.</param>
        /// <returns>FilledRegionType.</returns>
        public static FilledRegionType Create(Material material, out bool isAllertMessageNeeded)
        {
            // The shared document field has to be set before any helper runs its collector.
            doc = material.Document;

            string materialName = material.Name;
            isAllertMessageNeeded = false;
            // Name, code and parent kind first, then name plus stored material id, then name only
            // (both of these set the alert), then a new type named after the material.
            FilledRegionType filledRegionType = FindByMaterialName(materialName, material, ParentType.Material)
                                               ?? FindByMaterialName(materialName, material, ref isAllertMessageNeeded)  
                                               ?? FindByMaterialName(materialName, ref isAllertMessageNeeded)
                                               ?? FindByMaterialName(material);

            return filledRegionType;
        }

        /// <summary>
        /// Matches a type by its stored floor or wall id and its side. For a ToposolidType the
        /// result is replaced by a match on the stored toposolid id alone, and side is ignored.
        /// </summary>
        private static FilledRegionType FindByFilledregiontypeId(ElementId elementId, Side mySide)
        {
            FilteredElementCollector filterFilledregiontypes = new FilteredElementCollector(doc)
               .OfClass(typeof(FilledRegionType));

            FilledRegionType filledRegionType = filterFilledregiontypes.Cast<FilledRegionType>()
                .FirstOrDefault(e => ElementUpdateService.GetFloorOrWallId(e) == elementId
                    && SchemaHolder.GetParameterOutside(e).Equals(mySide)
                );

            if (doc.GetElement(elementId) is ToposolidType)
            {
                filledRegionType = new FilteredElementCollector(doc)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>()
                    .FirstOrDefault(e => SchemaCache.GetToposolidId(e) == elementId
                );
            }
            return filledRegionType;
        }

        /// <summary>
        /// Filters filledregiontypes first time. 
        /// </summary>
        /// <param name="stringName">name of the material.</param>
        /// <param name="material">a material.</param>
        /// <param name="myType">type of parent element.</param>
        /// <returns> filledregiontype.</returns>
        private static FilledRegionType FindByMaterialName(string stringName, Material material, ParentType myType)
        {

            // Strictest lookup: the name, the integer AssemblyCode and the stored parent kind must
            // all agree.
            FilledRegionType filledRegionType = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(e => e.Name.Equals(stringName)
                    && (e.LookupParameterInteger("AssemblyCode").Equals(material.GetKC()))
                    && StorageSchemaHolder.GetFilledRegionTypeSide(e).Equals(myType)
                    );
            return filledRegionType;
        }

        /// <summary>
        /// Filters filledregiontypes second time. We select only the filledregiontype we have created.
        /// </summary>
        /// <param name="stringName">name wall or floor + E or I.</param>
        /// <param name="material">a material from element.</param>
        /// <returns> filledregiontype.</returns>
        private static FilledRegionType FindByMaterialName(string stringName, Material material)
        {
            // Same as the strict lookup, but without the parent-kind check.
            FilledRegionType filledRegionType = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(e => e.Name.Equals(stringName)
                    && (e.LookupParameterInteger("AssemblyCode").Equals(material.GetKC()))
                    );
            return filledRegionType;
        }
        
        /// <summary>
        /// Filters filledregiontypes third time. By name and material.
        /// </summary>
        /// <param name="stringName">name of the material.</param>
        /// <param name="material">a material.</param>
        /// <returns> filledregiontype.</returns>
        private static FilledRegionType FindByMaterialName(string stringName, Material material, ref bool isAllertMessageNeeded)
        {
            // Matches by name and by a material id stored on the type. A hit counts only as a
            // fallback, so the alert flag is set.
            FilledRegionType filledRegionType = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(e => e.Name.Equals(stringName)
                    && ElementProcessor.ContainsIdElement(e, material.Id)
                    );
            if (filledRegionType != null)
            {
                isAllertMessageNeeded = true;
            }
            return filledRegionType;
        }

        /// <summary>
        /// Filters filledregiontypes fouth time. Only by name.
        /// </summary>
        /// <param name="stringName">name of the filledregiontype.</param>
        /// <returns> filledregiontype.</returns>
        private static FilledRegionType FindByMaterialName(string stringName, ref bool isAllertMessageNeeded)
        {
            // Name-only match. Any same-named type is accepted, so the caller is told through the
            // alert flag.
            FilledRegionType filledRegionType = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(e => e.Name.Equals(stringName)
                    );
            if (filledRegionType != null)
            {
                isAllertMessageNeeded = true;
            }
            return filledRegionType;
        }
        
        /// <summary>
        /// Creates FilledRegionType. 
        /// </summary>
        /// <param name="elementType">wall or floor type.</param>
        /// <param name="material">material form wall or floor.</param>
        /// <param name="myType">type of parent element.</param>
        /// <param name="mySide">Side: Exterior or Interior.</param>
        /// <returns>filledregiontype.</returns>
        private static FilledRegionType FindByMaterialName(ElementType elementType, Material material, ParentType myType, Side mySide)
        {
            // Returns null when the document has no filled-region type to duplicate. Any exception
            // after Duplicate is swallowed, so the returned type may be only partly tagged.
            FilledRegionType filledRegionType = null;
            //transaction
            using (Transaction tx = new Transaction(elementType.Document))
            {
                // A transaction is started only when no outer one is open. Otherwise the changes
                // join the caller's transaction.
                if (!elementType.Document.IsModifiable)
                {
                    tx.Start("Sample Parameter Boilerplate");
                }

                try
                {
                    string n = mySide.Equals(Side.Exterior) ? "E" : "I";

                    string id = elementType.Name + n;

                    // Any existing type serves as the template. Its settings are overwritten
                    // below.
                    FilledRegionType filledRegionByElementType = new FilteredElementCollector(doc)
                         .OfClass(typeof(FilledRegionType))
                         .Cast<FilledRegionType>()
                         .FirstOrDefault();

                    if (filledRegionByElementType is null) return null;

                    // Duplicate throws if a type with this name already exists. That exception is
                    // caught below and null is returned.
                    filledRegionType = (filledRegionByElementType.Duplicate(id) as FilledRegionType)!;

                    filledRegionType.IsMasking = false;

                    // применяем свойства к фильдрегиону
                    try
                    {
                        // Копируем штриховку из слоя стен
                        filledRegionType.BackgroundPatternId = FillPatternIdByBuiltInParam(doc, material.SurfaceBackgroundPatternId);
                        // With no surface pattern the material's own colour is used, to go with
                        // the solid fill picked by FillPatternIdByBuiltInParam.
                        filledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceBackgroundPatternColor;

                    }
                    catch (Exception) { }

                    try
                    {
                        // Копируем штриховку из слоя стен
                        filledRegionType.ForegroundPatternId = FillPatternIdByBuiltInParam(doc, material.SurfaceForegroundPatternId);
                        filledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceForegroundPatternColor;

                    }
                    catch (Exception) { }

                    // The material id is stored on both sides, so the by-material lookup can find
                    // this type later.
                    ElementProcessor.AppendIdElement(filledRegionType, material.Id);
                    ElementProcessor.AppendIdElement(material, material.Id);

                    // добавляем параметры
                    ParametersSetter.SetParamsToFilledRegionType(filledRegionType, material.Name, elementType.Name);
                    ParametersSetter.SetTypeModifiable(filledRegionType, 1);
                    StorageSchemaHolder.AppendFilledRegionTypeSide(filledRegionType, myType);

                    // Only wall, floor and toposolid parents get back-links and a side. Material
                    // parents are tagged with the kind only.
                    if (myType.Equals(ParentType.Floor) || myType.Equals(ParentType.Wall))
                    {
                        ElementUpdateService.AppendFloorOrWallId(filledRegionType, elementType.Id);
                        ElementUpdateService.AppendFloorOrWallId(elementType, elementType.Id);
                        ExtensibleSchemaHelpers.AppendElementIdWallFloorId(elementType, elementType.Name);
                        // добавление свойства "Наружняя сторона"
                        SchemaHolder.AppendParameterOutside(filledRegionType, mySide);
                    }
                    else if (myType.Equals(ParentType.Toposolid))
                    {
                        SchemaCache.AppendToposolidId(filledRegionType, elementType.Id);
                        SchemaCache.AppendToposolidId(elementType, elementType.Id);
                        ExtensibleSchemaHelpers.AppendElementIdWallFloorId(elementType, elementType.Name);
                        // добавление свойства "Наружняя сторона"
                        SchemaHolder.AppendParameterOutside(filledRegionType, mySide);
                    }
                }
                catch (Exception)
                {
                }

                // Commits only a transaction started here, leaving the caller's own one untouched.
                if (tx.HasStarted())
                {
                    tx.Commit();
                }


            }
            return filledRegionType;
        }

        /// <summary>
        /// Creates FilledRegionType. 
        /// </summary>
        /// <param name="material">material.</param>
        /// <returns>filledregiontype.</returns>
        private static FilledRegionType FindByMaterialName(Material material)
        {
            // Unlike the wall or floor overload, this one opens no transaction, so the caller must
            // already hold one. Duplicate throws if the material name is already taken.
            FilledRegionType filledRegionByElementType = new FilteredElementCollector(doc)
                 .OfClass(typeof(FilledRegionType))
                 .Cast<FilledRegionType>()
                 .FirstOrDefault();

            if (filledRegionByElementType is null) return null;

            FilledRegionType filledRegionType = (filledRegionByElementType.Duplicate(material.Name) as FilledRegionType)!;

            filledRegionType.IsMasking = false;

            // применяем свойства к фильдрегиону
            // Копируем штриховку из материала
            filledRegionType.BackgroundPatternId = FillPatternIdByBuiltInParam(doc, material.SurfaceBackgroundPatternId);
            filledRegionType.BackgroundPatternColor = (material.SurfaceBackgroundPatternId).Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceBackgroundPatternColor;

            filledRegionType.ForegroundPatternId = FillPatternIdByBuiltInParam(doc, material.SurfaceForegroundPatternId);
            filledRegionType.ForegroundPatternColor = (material.SurfaceForegroundPatternId).Equals(ElementId.InvalidElementId) ? material.Color : material.SurfaceForegroundPatternColor;

            ElementProcessor.AppendIdElement(filledRegionType, material.Id); 
            ElementProcessor.AppendIdElement(material, material.Id);

            // добавляем параметры
            ParametersSetter.SetParamsToFilledRegionType(filledRegionType, material.Name, string.Empty);
            ParametersSetter.SetTypeModifiable(filledRegionType, 1);
            StorageSchemaHolder.AppendFilledRegionTypeSide(filledRegionType, ParentType.Material);

           
            return filledRegionType;
        }


        /// <summary>
        /// An invalid id falls back to the first solid fill pattern. If there is none, it returns
        /// InvalidElementId. A valid id that is not a FillPatternElement gives null.
        /// </summary>
        private static ElementId FillPatternIdByBuiltInParam(Document doc, ElementId id)
        {
            return id != ElementId.InvalidElementId 
                ? (doc.GetElement(id) as FillPatternElement)?.Id 
                : new FilteredElementCollector(doc)
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>()
                    .FirstOrDefault(e => e.GetFillPattern()!.IsSolidFill)?.Id ?? ElementId.InvalidElementId;
        }
    }
}
