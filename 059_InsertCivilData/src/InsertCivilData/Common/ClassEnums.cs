/*
 * Internal enums for bound direction, civil element kinds, comment state, coordinate basis and
 * name-and-id lookup mode.
 */
namespace InsertCivilData.Common
{
    internal enum BoundType
    {
        FromEnd = 0,
        FromStart = 1
    }

    internal enum CivilElementType
    {
        /// <summary>
        /// No explicit values, so members are numbered 0 to 10 in declaration order, and reordering
        /// changes their numbers.
        /// </summary>
        Topography,
        Roadway,
        CrossSection,
        LinkFile,
        TopographyCategoryNode,
        RoadwayCategoryNode,
        TopographyInRoadway,
        TopographyInTopo,
        AlignmentCategoryNode,
        Alignment,
        AlignmentWithProfile
    }
    
    internal enum CommentStatus
    {
        NotSet = 0,
        Single = 1,
        Varies = 2
    }
    
    internal enum CoordinateSystem
    {
        Shared = 0,
        ProjectInternal = 1,
        /// <summary>
        /// Inversed and CenterToCenter take the implicit values 2 and 3, following ProjectInternal.
        /// </summary>
        Inversed,
        CenterToCenter
    }

    internal enum ElementWithNameAndIdType
    {
        Regular = 0,
        ByType = 1,
        ByCategory = 2
    }
}
