/*
 * Builds immutable list items for elevation references. An item is either one of the fixed
 * reference kinds (project base point, survey point, internal origin, relative) resolved against a
 * document, or an existing level. The document constructor computes the elevation for the kind and
 * marks the item valid only when a value was found. The level constructor takes the level's
 * project elevation and id. Display names come from localized strings for the fixed kinds, or from
 * the level name plus its formatted elevation.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using Autodesk.Revit.DB;
using Unity;
using UltimateTopographyEditTool.Common;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.MultilangManagerNS;
using UltimateTopographyEditTool.IoC;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc
{
    /// <summary>
    /// Неизменяемая сущность для элемента списка, отвечающего за возможные отметки
    /// </summary>
    internal class ElevationTypeElement
    {
        /// <summary>
        /// Тип отметки
        /// </summary>
        public ElevationType ElevationType { get; }

        /// <summary>
        /// Имя отметки (для отображения пользователю)
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Отметка в футах
        /// </summary>
        public double BaseElevation => _baseElevation.GetValueOrDefault();
        /// <summary>
        /// Nullable so that a missing base point or survey point can be told apart from a real zero
        /// elevation. BaseElevation reports 0 in both cases, so callers must check IsValid.
        /// </summary>
        private readonly double? _baseElevation;

        /// <summary>
        /// Группа отметки
        /// </summary>
        public ElevationTypeGroup ElevationTypeGroup { get; }

        /// <summary>
        /// Есть ли такая отметка в документе.
        /// </summary>
        public bool IsValid { get; }

        /// <summary>
        /// Соответствующий данной отметке существующий элемент, может быть InvalidElementId.
        /// </summary>
        public ElementId CorrespondedElemId { get; } = ElementId.InvalidElementId;

        /// <summary>
        /// ElevationType is assigned first because both GetBaseElevation and GetName switch on it.
        /// Any kind other than the four fixed ones, NamedLevel included, makes GetBaseElevation
        /// throw ArgumentOutOfRangeException. This means levels can only be wrapped through the
        /// Level constructor.
        /// </summary>
        public ElevationTypeElement(Document doc, ElevationType elevationType)
        {
            ElevationType = elevationType;
            _baseElevation = GetBaseElevation(doc);
            // False when the document has no project base point or no survey point, so that item
            // can be shown as unavailable.
            IsValid = _baseElevation.HasValue;
            ElevationTypeGroup = ElevationTypeGroup.BasePoints2;
            Name = GetName();
        }

        /// <summary>
        /// ProjectElevation is a non-null double, so items built here are always valid and always
        /// carry the level's id.
        /// </summary>
        public ElevationTypeElement(Level level)
        {
            ElevationType = ElevationType.NamedLevel;
            Name = GetNameFromLevel(level);
            CorrespondedElemId = level.Id;
            _baseElevation = level.ProjectElevation;
            IsValid = _baseElevation.HasValue;
            ElevationTypeGroup = ElevationTypeGroup.ExistsLevels;
        }

        private string GetNameFromLevel(Level level)
        {
            var levelName = level.Name;
            var projectElevation = level.ProjectElevation;
            // Formats the elevation in the project's length display units and appends it after the
            // level name, separated by a space.
            var formattedProjectElevation = IoCContainer.UnitsConverter.Format(projectElevation, InternalUnitType.Length);
            return $"{levelName} {formattedProjectElevation}";
        }

        /// <summary>
        /// InternalOrigin and Relative both resolve through the same method, so they always get the
        /// same elevation and are always valid.
        /// </summary>
        private double? GetBaseElevation(Document doc) =>
            ElevationType switch
            {
                ElevationType.ProjectBasePoint => GetProjectBasePointElevation(doc),
                ElevationType.SurveyPoint => GetSurveyPointElevation(doc),
                ElevationType.InternalOrigin => GetInternalOriginSharedElevation(),
                ElevationType.Relative => GetInternalOriginSharedElevation(),
                _ => throw new ArgumentOutOfRangeException(nameof(ElevationType), ElevationType, null)
            };

        /// <summary>
        /// Получить смещение точки отсчета проекта в координатной системе проекта.
        /// </summary>
        private double GetInternalOriginSharedElevation()
        {
            var result = 0;
            return result;
        }

        /// <summary>
        /// Получить координаты геодезической точки проекта в координатной системе проекта.
        /// </summary>
        private static double? GetSurveyPointElevation(Document document)
        {
            var surveyPoint = BasePoint.GetSurveyPoint(document);
            if (surveyPoint is null)
            {
                return null;
            }

            // Subtracts the survey point's elevation parameter from its Z position. For example, Z
            // = 10 ft and a parameter of 3 ft give 7 ft.
            return surveyPoint.Position.Z - 
                   surveyPoint.get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM).AsDouble();
        }

        /// <summary>
        /// Получить координаты базовой точки проекта в координатной системе проекта.
        /// </summary>
        private static double? GetProjectBasePointElevation(Document document)
        {
            var projectBasePoint = BasePoint.GetProjectBasePoint(document);
            if (projectBasePoint is null)
            {
                return null;
            }

            // Only the Z coordinate of the project base point is used; its X and Y are ignored.
            return projectBasePoint.Position.Z;
        }

        /// <summary>
        /// Only the document constructor calls this, so NamedLevel never reaches the throwing
        /// default branch in normal use.
        /// </summary>
        private string GetName()
        {
            var localizationManager = IoCContainer.ResolveMain<IMultiLangManager>();
            return ElevationType switch
            {
                ElevationType.ProjectBasePoint => localizationManager.GetValue(MultiLangKey.VertCalcExtProjectBasePoint),
                ElevationType.SurveyPoint => localizationManager.GetValue(MultiLangKey.VertCalcExtSurveyPoint),
                ElevationType.InternalOrigin => localizationManager.GetValue(MultiLangKey.VertCalcExtInternalOrigin),
                ElevationType.Relative => localizationManager.GetValue(MultiLangKey.VertCalcExtRelative),
                _ => throw new ArgumentOutOfRangeException()
            };
        }
    }
}
