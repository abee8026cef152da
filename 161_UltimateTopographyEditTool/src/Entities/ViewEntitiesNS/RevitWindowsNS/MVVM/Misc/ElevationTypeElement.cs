/*
 * Describes one choice of reference elevation for the UI. It is either a named origin (project
 * base point, survey point, internal origin or relative), resolved against a document, or a
 * specific Level. Each constructor sets the type, a display name, a group and the base elevation.
 * IsValid records whether an elevation was obtained, while BaseElevation falls back to 0.0 when it
 * was not. Only the Level constructor sets CorrespondedElemId; other elements keep
 * InvalidElementId.
 */
using System;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;
namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    using UltimateTopographyEditTool.Common.EnumsNS; // here, not above: other parts hold global types of the same names
    using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS; // here, not above: other parts hold global types of the same names

    internal class ElevationTypeElement
    {
        /// <summary>
        /// The field is nullable so that a missing base point can be told apart from a real
        /// elevation of zero. A null value makes IsValid false.
        /// </summary>
        private readonly double? _baseElevation;

        public ElevationType ElevationType { get; }
        public string Name { get; }
        public double BaseElevation => _baseElevation ?? 0.0d;
        public ElevationTypeGroup ElevationTypeGroup { get; }

        public ElevationTypeElement(Document doc, ElevationType elevationType)
        {
            ElevationType = elevationType;
            // ElevationType must be assigned first, because GetBaseElevation and GetName both
            // switch on it.
            _baseElevation = GetBaseElevation(doc);

            Name = GetName();
            ElevationTypeGroup = ElevationTypeGroup.Default;
            IsValid = _baseElevation.HasValue;
        }

        public ElevationTypeElement(Level level)
        {
            ElevationType = ElevationType.Level;
            Name = GetNameFromLevel(level);
            _baseElevation = level.ProjectElevation;
            ElevationTypeGroup = ElevationTypeGroup.Level;

            CorrespondedElemId = level.Id;
            // ProjectElevation is a non-nullable double, so an element built from a Level is
            // always valid.
            IsValid = _baseElevation.HasValue;
        }

        private string GetNameFromLevel(Level level)
        {
            var levelName = level.Name;
            var elevation = level.ProjectElevation;
            // The elevation is in Revit's internal feet and is formatted as decimal feet, so the
            // name reads as the level name, " - ", and then the formatted elevation.
            var elevationFormatted = IoCContainer.UnitsConverter.Format(elevation, InternalUnitType.DecimalFeet);

            return levelName + " - " + elevationFormatted;
        }

        private double? GetBaseElevation(Document doc)
        {
            switch (ElevationType)
            {
                case ElevationType.ProjectBasePoint:
                    return GetProjectBasePointElevation(doc);
                case ElevationType.SurveyPoint:
                    return GetSurveyPointElevation(doc);
                // Internal origin and relative both resolve to 0.0, so these two types are always
                // valid.
                case ElevationType.InternalOrigin:
                    return GetInternalOriginSharedElevation();
                case ElevationType.Relative:
                    return GetInternalOriginSharedElevation();
                // An unknown enum value throws from the constructor instead of producing an
                // invalid element.
                default: throw new ArgumentOutOfRangeException(nameof(ElevationType), ElevationType, null);
            }
        }

        private double GetInternalOriginSharedElevation()
        {
            return 0.0;
        }

        private static double? GetSurveyPointElevation(Document document)
        {
            var surveyPoint = BasePoint.GetSurveyPoint(document);
            if (surveyPoint == null) return null;
            // The result subtracts the survey point's elevation parameter from its Z position. For
            // example, Z = 10 and parameter = 3 give 7. With no survey point the method returns
            // null and IsValid becomes false.
            return surveyPoint.Position.Z - surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
        }

        private static double? GetProjectBasePointElevation(Document document)
        {
            var projectBasePoint = BasePoint.GetProjectBasePoint(document);
            if (projectBasePoint == null) return null;
            // Unlike the survey point, the raw Z position is returned with no parameter
            // subtracted.
            return projectBasePoint.Position.Z;
        }

        private string GetName()
        {
            var elevationType = ElevationType;
            var multiLanManager = IoCContainer.ResolveMain<IMultiLangManager>();

            switch (elevationType)
            {
                case ElevationType.ProjectBasePoint:
                    return multiLanManager.GetValue(MultiLangKey.ElevationTypeBasePoint);
                case ElevationType.SurveyPoint:
                    return multiLanManager.GetValue(MultiLangKey.ElevationTypeSurveyPoint);
                case ElevationType.InternalOrigin:
                    return multiLanManager.GetValue(MultiLangKey.ElevationTypeInternalOrigin);
                case ElevationType.Relative:
                    return multiLanManager.GetValue(MultiLangKey.ElevationTypeRelative);
                default:
                    // This switch covers the same four types as GetBaseElevation; any other value
                    // throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
        public bool IsValid { get; }
        public ElementId CorrespondedElemId { get; } = ElementId.InvalidElementId;
    }
}
