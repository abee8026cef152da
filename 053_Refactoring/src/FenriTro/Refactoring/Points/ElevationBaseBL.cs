/*
 * Turns an elevation base id string into a base elevation value and into a spot elevation's base
 * parameter. The string is either one of three named bases or a level element id written as an
 * integer. The same id string drives both methods, and the two point methods supply the elevations
 * for the named bases.
 */
namespace FenriTro.Refactoring.Points
{
    using FilledRegionMy_2024;
    using Autodesk.Revit.DB;

    public static class ElevationBaseBL
    {
        /// <summary>
        /// An id that is null, not an integer, or an integer that does not belong to a Level gives
        /// 0.0, the same as the sea-level base.
        /// </summary>
        public static double GetLevelElevationNewForCheck(Document doc, string elevationBaseId)
        {
            double levelElevationNew;
            if (elevationBaseId == string.Empty)
            {
                levelElevationNew = 0.0;
            }
            else if (elevationBaseId == ParamStrings_2024.ElBaseElBase_MeterOverSeaLevelEa)
            {
                levelElevationNew = 0.0;
            }
            else if (elevationBaseId == ParamStrings_2024.ElBaseProjectBasePointElevationEa)
            {
                levelElevationNew = GetProjectBasePointElevation(doc);
            }
            else if (elevationBaseId == ParamStrings_2024.ElBaseSurveyPointElevationEa)
            {
                levelElevationNew = GetSurveyPointElevation(doc);
            }
            else
            {
                // Any other string is read as an integer element id. Only a Level contributes its
                // ProjectElevation.
                int idInt = -1;
                bool parse = int.TryParse(elevationBaseId, out idInt);
                if (parse)
                {
                    ElementId levelId = new ElementId(idInt);
                    Element levelNew = doc.GetElement(levelId);
                    if (levelNew is Level level)
                    {
                        double levelElevation = level.ProjectElevation;
                        levelElevationNew = levelElevation;
                    }
                    else
                    {
                        levelElevationNew = 0.0;
                    }
                }
                else
                {
                    levelElevationNew = 0.0; ////meter over sea level
                }
            }

            return levelElevationNew;
        }
        /// <summary>
        /// Writes SPOT_ELEV_BASE_POINT_ELEV_VALUE, which is a document change and so needs an open
        /// transaction. Named bases store InvalidElementId, while a numeric id is stored as given.
        /// </summary>
        public static void SetElevationBaseParameterForSpotElevation(Document doc,
            SpotDimension spotDimension,
            string elevationBaseId)
        {
            Parameter elevationBaseParameter = spotDimension
           .get_Parameter(BuiltInParameter.SPOT_ELEV_BASE_POINT_ELEV_VALUE);
            if (elevationBaseParameter != null)
            {
                switch (elevationBaseId)
                {
                    case ParamStrings_2024.ElBaseElBase_MeterOverSeaLevelEa:
                    case ParamStrings_2024.ElBaseSurveyPointElevationEa:
                    case ParamStrings_2024.ElBaseProjectBasePointElevationEa:
                        elevationBaseParameter.Set(ElementId.InvalidElementId);
                        break;

                    // Ids that do not parse as integers, null included, leave the parameter
                    // unchanged. A parsed id is written without looking up the element.
                    default:
                        int levelInt = -1;
                        bool secondLevelParsed = int.TryParse(elevationBaseId, out levelInt);
                        if (secondLevelParsed)
                        {
                            ElementId elevationLevelId = new ElementId(levelInt);
                            if (elevationLevelId != null)
                            {
                                elevationBaseParameter.Set(elevationLevelId);
                            }
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// Subtracts the survey point's BASEPOINT_ELEVATION_PARAM from its position Z. For example,
        /// Z 10 with an elevation parameter of 4 gives 6.
        /// </summary>
        public static double GetSurveyPointElevation(Document document)
        {
            BasePoint surveyPoint = BasePoint.GetSurveyPoint(document);
            double surveyPointElevation = surveyPoint.Position.Z -
                                          surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM)
                                              .AsDouble();
            return surveyPointElevation;
        }
        /// <summary>
        /// Returns only the Z of the project base point's position, with no parameter subtracted,
        /// unlike the survey point.
        /// </summary>
        public static double GetProjectBasePointElevation(Document document)
        {
            double projectBasePointElevation = BasePoint.GetProjectBasePoint(document).Position.Z;
            return projectBasePointElevation;
        }
    }
}
