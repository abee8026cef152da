/*
 * A list item for one cross-section or topography element, carrying a material and a category
 * chosen from lists supplied by the combo-box collector. New items default to selected, enabled,
 * Undefined status and the default category. The stored-values constructor then overrides
 * material, category and selection, falling back when the given ids are not in the lists. Copies
 * fetch the lists again but keep the chosen values.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.ComboBoxItemsCollectorNS;
using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.Entities.Views.AddNewLinkFileViewNS.MVVM.ViewModel.Misc;
using InsertCivilData.IoC;
using System.Linq;

namespace InsertCivilData.Entities.MainViewItemNS
{
    internal class CrossSectionElement: ViewItem
    {
        /// <summary>
        /// Whether category and material can be edited follows from the civil element type. The
        /// material comes from GetDefaultMaterial, and the category is the list entry with the
        /// default category id, or null.
        /// </summary>
        public CrossSectionElement(string name, CivilElementType civilElementType)
        {
            Type = name;
            Name = name;
            CivilElementType = civilElementType;
            Items = new System.Collections.Generic.List<ViewItem>();
            IsSelected = true;

            MaterialList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
            CategoryList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();

            Material = GetDefaultMaterial();
            Category = CategoryList.FirstOrDefault(x => x.Id.Equals(Data.DefaultCategoryId));
            Status = Status.Undefined;
            IsEnabled = true;
            IsCategoryApplicable = civilElementType.IsCategoryApplicable();
            IsMaterialApplicable = civilElementType.IsMaterialApplicable();
        }

        /// <summary>
        /// Each copy gets its own empty Items list and freshly collected lists. Material, category,
        /// status, flags and comment status come from the source.
        /// </summary>
        private CrossSectionElement(CrossSectionElement source) 
        {
            CivilElementType = source.CivilElementType;
            Items = new System.Collections.Generic.List<ViewItem>();
            Type = source.Type;
            Name = source.Name;
            IsSelected = source.IsSelected;

            MaterialList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetMaterialsList();
            CategoryList = IoCContainer.ResolveMain<IComboBoxItemsCollector>().GetCategoriesList();

            Material = source.Material;
            Category = source.Category;
            Status = source.Status;
            IsEnabled = source.IsEnabled;
            IsCategoryApplicable = source.IsCategoryApplicable;
            IsMaterialApplicable = source.IsMaterialApplicable;
            CommentStatus = source.CommentStatus;
        }

        /// <summary>
        /// The material falls back from the entry with matId, to the first ByCategory entry, to
        /// null. The category falls back from the entry with catId, to the default category entry,
        /// to null. finValue replaces the true set by the base constructor.
        /// </summary>
        public CrossSectionElement(
                                    string name, 
                                    CivilElementType civilElementType, 
                                    ElementId matId, 
                                    ElementId catId, 
                                    bool? finValue) 
                            : this(name, civilElementType)
        {
            var material = MaterialList.FirstOrDefault(x => x.Id.Equals(matId));
            material ??= MaterialList.FirstOrDefault(x => x.Type.Equals(ElementWithNameAndIdType.ByCategory));
            Material = material;
            var category = CategoryList.FirstOrDefault(x => x.Id.Equals(catId));
            category ??= CategoryList.FirstOrDefault(x => x.Id.Equals(Data.DefaultCategoryId));
            Category = category;
            IsSelected = finValue;
        }

        /// <summary>
        /// The localized name is wrapped in dashes, e.g. text "X" becomes "- X -".
        /// </summary>
        private static string GetCrossSectionNameForTopoInRoadway()
        {
            return $"- {IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NameForTopoInRoadway)} -";
        }

        private static string GetCrossSectionNameForTopoInTopo()
        {
            return $"- {IoCContainer.ResolveMain<IMultiLangManager>().GetValue(MultiLangKey.NameForTopoInTopo)} -";
        }

        /// <summary>
        /// Both factories use the dash-wrapped localized names, so topography rows get a fixed,
        /// translated label and their own civil element type.
        /// </summary>
        public static CrossSectionElement CreateTopoInRoadwayElement()
        {
            return new(GetCrossSectionNameForTopoInRoadway(), CivilElementType.TopographyInRoadway);
        }

        public static CrossSectionElement CreateTopoInTopoElement()
        {
            return new(GetCrossSectionNameForTopoInTopo(), CivilElementType.TopographyInTopo);
        }

        public CrossSectionElement Copy()
        {
            return new CrossSectionElement(this);
        }
    }
}
