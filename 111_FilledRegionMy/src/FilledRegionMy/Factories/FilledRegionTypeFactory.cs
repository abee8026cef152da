/*
 * Finds or creates a FilledRegionType that mirrors one side of a wall, floor or toposolid type, or
 * a single material. Each public Create stores the document in a shared static field, then tries
 * lookups in order until one returns non-null: by element id, by name prefix, by exact name, and
 * finally by duplicating an existing filled region type and copying the material's surface
 * patterns and colors onto it. The out flag is set only by the exact-name lookups when they find a
 * match. A newly created type is tagged with the material id, its parent type and, for element
 * types, the source type id, type name and side.
 */
using System.Linq;
using Autodesk.Revit.DB;
using CreateFilledRegionFromSurface_2019.Command;
using FilledRegionMy.Common;

namespace FilledRegionMy.Factories
{
    public static class FilledRegionTypeFactory
    {
        /// <summary>
        /// Shared by every private helper, so a helper works only after a Create call has set it to
        /// the current document.
        /// </summary>
        private static Document doc;

      public  static FilledRegionType Create(ElementType elemType, Side side, out bool isAllertMessageNeeded)
        {
            doc = elemType.Document; 
            var materialList = GetLayer.MaterialList(doc, elemType).ToList();
            // Exterior takes the first material in the list and any other side takes the last;
            // First and Last throw when the list is empty.
            Material material = side.Equals(Side.Exterior) ? materialList.First() : materialList.Last();
            isAllertMessageNeeded = false;
            string name = side.Equals(Side.Exterior) ? "fdBackgroundExt" : "fdBackgroundInt";
            // For a type named Wall200 on the interior side, id1 becomes Wall200fdBackgroundInt,
            // the name that lookups search for and that a newly created type receives.
            string id1 = elemType.Name + name; 
            // The chain stops at the first non-null result; the parent type passed to creation is
            // Toposolid for a ToposolidType, Floor for a FloorType and Wall for anything else.
            FilledRegionType filledRegionType = GetFilledRegionType(elemType.Id, side) ??
                              GetFilledRegionType(id1, material) ?? 
                              GetFilledRegionType(id1, ref isAllertMessageNeeded) ?? 
                              GetFilledRegionType(elemType, material,
                                  elemType is ToposolidType ? ParentType.Toposolid
                                  : elemType is FloorType ? ParentType.Floor
                                  : ParentType.Wall, side);
            return filledRegionType;
        }
        
        /// <summary>
        /// Material path: the material's own name is the search key and the name of any type
        /// created for it.
        /// </summary>
        public static FilledRegionType Create(Material material, out bool isAllertMessageNeeded)
        {
            doc = material.Document;
            var name = material.Name;
            isAllertMessageNeeded = false;
            // Same order as the element-type path: prefix match, then exact matches that raise the
            // alert flag, then creation.
            FilledRegionType filledRegionType = GetFilledRegionType(name, material, ParentType.Material)  ??
                                                GetFilledRegionType(name, material, ref isAllertMessageNeeded) ??
                                                GetFilledRegionType(name, ref isAllertMessageNeeded) ??
                                                GetFilledRegionType(material);
            return filledRegionType;
        }

        /// <summary>
        /// Matches a filled region type whose own element id equals the id passed in.
        /// </summary>
        private static FilledRegionType GetFilledRegionType(ElementId id, Side side)
        {
            var elementType = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(q => q.Id == id);
            
            return elementType;
            
        }
        
        /// <summary>
        /// Prefix match on the type name; the first type in collector order wins, so
        /// Wall200fdBackgroundInt2 would also satisfy the key Wall200fdBackgroundInt.
        /// </summary>
        private static FilledRegionType GetFilledRegionType(string id, Material material, ParentType elemType)
        {
            var elementType = 
                new FilteredElementCollector(doc)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>()
                    .FirstOrDefault(t => t.Name.StartsWith(id));
            
            return elementType;
            
        }
        
        /// <summary>
        /// Prefix match on the type name, used by the element-type path after the id lookup.
        /// </summary>
        private static FilledRegionType GetFilledRegionType(string id, Material material)
        {
           var surface = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(s => s.Name.StartsWith(id));
            return surface;
            
        }
        
        /// <summary>
        /// Exact name match; finding one sets the caller's alert flag to true, otherwise the flag
        /// keeps its value.
        /// </summary>
        private static FilledRegionType GetFilledRegionType(string id, Material material, ref bool err)
        {
            FilledRegionType filledRegionType = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(f => f.Name == id);
           
            if (filledRegionType != null)
            {
                err = true;
            }

            return filledRegionType;
        }
        
        /// <summary>
        /// Exact name match with the same flag rule as the overload above.
        /// </summary>
        private static FilledRegionType GetFilledRegionType(string id, ref bool err)
        {
            FilledRegionType filledRegionType = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault(s => s.Name == id);

            if (filledRegionType != null)
            {
                err = true;
            }
            
            return filledRegionType;
        }
        
        /// <summary>
        /// Creates and tags a new filled region type for one side of an element type, returning
        /// whatever was built before any exception, which is swallowed.
        /// </summary>
        private static FilledRegionType GetFilledRegionType(ElementType elementType, Material material, ParentType parentType, Side side)
        {
            Transaction t = new Transaction(elementType.Document);
            
            // With an outer transaction already open the document is modifiable and this work
            // joins it; otherwise a local transaction is started here.
            bool isDocModifiable = elementType.Document.IsModifiable;
          
            if (!isDocModifiable)
            {
                t.Start("fdDocIsUModifiableCreateNewFilledRegion");
            }

            FilledRegionType filledRegionType = null;
            
            try
            {
                string name = side.Equals(Side.Exterior) ? "fdBackgroundExt" : "fdBackgroundInt";
          
                string id1 = elementType.Name + name;
                
                // Any existing filled region type serves as the template for duplication.
                var surface = new FilteredElementCollector(doc)
                    .OfClass(typeof(FilledRegionType))
                    .Cast<FilledRegionType>()
                    .FirstOrDefault(q => q != null);

                if (surface == null) return null;

                // The duplicate takes the id1 name, so a later Create for the same type and side
                // finds it through the prefix lookup.
                filledRegionType = surface.Duplicate(id1) as FilledRegionType;
                filledRegionType.IsMasking = false;
                
                // Background and foreground are guarded separately, so a failure on one still lets
                // the other run, and failed values stay as copied from the template.
                try
                {
                    filledRegionType.BackgroundPatternId = GetPatternId(doc,  material.SurfaceBackgroundPatternId);
                    // Without a material pattern the material's plain color is used; otherwise the
                    // pattern's own color.
                    filledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId) 
                        ? material.Color 
                        : material.SurfaceBackgroundPatternColor;

                }
                catch (System.Exception)
                {
                    //ignored
                }

                
                try
                {
                    filledRegionType.ForegroundPatternId = GetPatternId(doc,  material.SurfaceForegroundPatternId);
                    filledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId)
                        ? material.Color 
                        : material.SurfaceForegroundPatternColor;
                }
                catch (System.Exception)
                {
                    //ignored
                }

                // Writes the material id onto both the new type and the material itself.
                MaterialStorage.SetMaterialId(filledRegionType, material.Id);
                MaterialStorage.SetMaterialId(material, material.Id);

                ParametersSetter.SetParamsToFilledRegionType(filledRegionType, material.Name, elementType.Name);
                ParametersSetter.SetTypeModifiable(filledRegionType, 1);
                ParentTypeStorage.SetParentType(filledRegionType, parentType);

                // Wall and floor types share one storage for the source type id while toposolid
                // types use a separate schema; both branches also record the type name and side.
                switch (parentType)
                {
                    case ParentType.Wall:
                    case ParentType.Floor:
                        SchemaStore.SetStoredElementId(filledRegionType, elementType.Id);
                        SchemaStore.SetStoredElementId(elementType, elementType.Id);
                        TypeNameStorage.SetTypeName(elementType, elementType.Name);
                        MaterialSideStorage.SetSide(filledRegionType, side);
                        break;
                    case ParentType.Toposolid:
                        ToposolidTypeIdSchema.SetStoredTypeId(filledRegionType, elementType.Id);
                        ToposolidTypeIdSchema.SetStoredTypeId(elementType, elementType.Id);
                        TypeNameStorage.SetTypeName(elementType, elementType.Name);
                        MaterialSideStorage.SetSide(filledRegionType, side);
                        break;
                }
            }
            catch (System.Exception)
            {
                //ignored
            }

            // Commits only the transaction started above; an outer caller's transaction is left
            // for the caller to finish.
            var checkStatus = t.HasStarted();

            if (checkStatus)
            {
                t.Commit();
            }

            return filledRegionType;
        }
        
        /// <summary>
        /// Duplicates the first filled region type under the material's name with the same pattern
        /// and color rules, but opens no transaction and has no try blocks, so the document must
        /// already be modifiable and errors reach the caller.
        /// </summary>
        private static FilledRegionType GetFilledRegionType(Material material)
        {
            var surface = new FilteredElementCollector(doc)
                .OfClass(typeof(FilledRegionType))
                .Cast<FilledRegionType>()
                .FirstOrDefault();

            if (surface == null) return null;

            var newFilledRegionType = surface.Duplicate(material.Name) as FilledRegionType;
            newFilledRegionType.IsMasking = false;
            
            newFilledRegionType.BackgroundPatternId = GetPatternId(doc,  material.SurfaceBackgroundPatternId);
            newFilledRegionType.BackgroundPatternColor = material.SurfaceBackgroundPatternId.Equals(ElementId.InvalidElementId) 
                ? material.Color 
                : material.SurfaceBackgroundPatternColor;
                
            newFilledRegionType.ForegroundPatternId = GetPatternId(doc,  material.SurfaceForegroundPatternId);
            newFilledRegionType.ForegroundPatternColor = material.SurfaceForegroundPatternId.Equals(ElementId.InvalidElementId)
                ? material.Color 
                : material.SurfaceForegroundPatternColor;

            MaterialStorage.SetMaterialId(newFilledRegionType, material.Id);
            MaterialStorage.SetMaterialId(material, material.Id);

            // No source element type exists here, so the type-name argument is empty and only the
            // Material parent type is stored.
            ParametersSetter.SetParamsToFilledRegionType(newFilledRegionType, material.Name, string.Empty);
            ParametersSetter.SetTypeModifiable(newFilledRegionType, 1);
            ParentTypeStorage.SetParentType(newFilledRegionType, ParentType.Material);

            return newFilledRegionType;
        }

        /// <summary>
        /// A set id yields that element's id when it is a FillPatternElement, or null when it is
        /// not; an unset id falls back to the document's first fill pattern, or InvalidElementId
        /// when there is none.
        /// </summary>
        private static ElementId GetPatternId(Document doc, ElementId id)
        {
            ElementId patternId;
            
            if (id != ElementId.InvalidElementId)
            {
                patternId = (doc.GetElement(id) as FillPatternElement)?.Id; 
            }
            else
            {
                var fillPattern = new FilteredElementCollector(doc)
                    .OfClass(typeof(FillPatternElement))
                    .Cast<FillPatternElement>()
                    .FirstOrDefault(e => e != null);
                
                patternId = fillPattern != null ? fillPattern.Id : ElementId.InvalidElementId;
            }

            return patternId;
        }
    }
}
