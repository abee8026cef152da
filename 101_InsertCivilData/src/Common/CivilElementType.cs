/*
 * Kinds of civil element: topography, roadways, cross sections, alignments, link files, and the
 * category nodes that group them.
 */
namespace InsertCivilData.Common
{
    internal enum CivilElementType
    {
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
}
