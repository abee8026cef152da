using InsertCivilData.Entities.MultilangManagerNS;
using InsertCivilData.IoC;

namespace InsertCivilData.Common
{
    /// <summary>
    /// Расширение для типа <see cref="CivilElementType"/>: the name shown before an element's type in the tree, and
    /// whether a category or a material may be chosen for elements of the type.
    /// </summary>
    internal static class CivilElementTypeExtension
    {
        public static string GetString(this CivilElementType civilElementType)
        {
            var multiLangManager = IoCContainer.ResolveMain<IMultiLangManager>();
            switch (civilElementType)
            {
                case CivilElementType.Topography:
                case CivilElementType.TopographyInRoadway:
                case CivilElementType.TopographyInTopo:
                    return multiLangManager.GetValue(MultiLangKey.LinkElementTypeTopo);
                case CivilElementType.Roadway:
                case CivilElementType.CrossSection:
                    return multiLangManager.GetValue(MultiLangKey.LinkElementTypeRoadway);
                case CivilElementType.Alignment:
                case CivilElementType.AlignmentWithProfile:
                    return multiLangManager.GetValue(MultiLangKey.LinkElementTypeAlignment);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only a roadway's cross-section solids take a category; topographies and alignments keep their own.
        /// </summary>
        public static bool IsCategoryApplicable(this CivilElementType civilElementType)
        {
            return civilElementType == CivilElementType.CrossSection || civilElementType == CivilElementType.Roadway;
        }

        /// <summary>
        /// Solids and topographies take a material; alignments and grouping nodes do not.
        /// </summary>
        public static bool IsMaterialApplicable(this CivilElementType civilElementType)
        {
            switch (civilElementType)
            {
                case CivilElementType.CrossSection:
                case CivilElementType.Roadway:
                case CivilElementType.Topography:
                case CivilElementType.TopographyInRoadway:
                case CivilElementType.TopographyInTopo:
                    return true;
                default:
                    return false;
            }
        }
    }
}
