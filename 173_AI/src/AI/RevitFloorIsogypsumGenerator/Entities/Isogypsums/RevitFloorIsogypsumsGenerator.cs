using System;
using System.Collections.Generic;
using System.Linq;
using AI.RevitFloorIsogypsumGenerator.Utils.Extensions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace AI.RevitFloorIsogypsumGenerator.Entities.Isogypsums
{
    /// <summary>
    /// Представляет средство создания модели изогипс для предполагаемого
    /// пола.
    /// </summary>
    public class RevitFloorIsogypsumsGenerator
        : IFloorIsogypsumsGenerator
    {
        // Представляет фабрику, инкапсулирующую логику управления построения
        // кривых моделей, которые представляют зоны изогипс.
        private readonly IIsogypsumCurvesFactory _isogypsumCurvesFactory;

        // Представляет реализацию инженеринга данных изогипс для заданного пола.
        private readonly IIsogypsumGenerator _isogypsumGenerator;

        // Представляет редактор расширенных метаданных изогипс для заданного пола.
        private readonly IIsogypsumSource _isogypsumSource;

        // Представляет внутренний идентификатор ошибки.
        private readonly FailureDefinitionId _notExistsFailureId;

        // Представляет флаг, который позволяет определить, инициализирован ли
        // данный экземпляр класса.
        private bool isInitialized;

        /// <summary>
        /// Создает новый экземпляр класса
        /// <see cref="RevitFloorIsogypsumsGenerator"/>.
        /// </summary>
        /// <param name="isogypsumCurvesFactory">
        /// Фабрика, управляющая процессом построения кривых моделей.
        /// </param>
        /// <param name="isogypsumGenerator">
        /// Процессор, управляющий построением изогипс для предполагаемого пола.
        /// </param>
        /// <param name="isogypsumSource">
        /// Редактор метаданных изогипс, которые представляет предполагаемый пол.
        /// </param>
        public RevitFloorIsogypsumsGenerator(
            IIsogypsumCurvesFactory isogypsumCurvesFactory,
            IIsogypsumGenerator isogypsumGenerator,
            IIsogypsumSource isogypsumSource)
        {
            _isogypsumCurvesFactory = isogypsumCurvesFactory;
            _isogypsumGenerator = isogypsumGenerator;
            _isogypsumSource = isogypsumSource;

            // The fixed GUID must match across sessions so Revit tracks this failure definition.
            _notExistsFailureId = new FailureDefinitionId(new Guid(
                "0BEEABB9-756D-4066-8C46-F09325EF629E"));
        }

        /// <inheritdoc/>
        public void Initialize()
        {
            // CreateFailureDefinition must run before a failure using this id is posted.
            FailureDefinition.CreateFailureDefinition(
                _notExistsFailureId, FailureSeverity.Warning,
                Localizer.Translate("IsogypsumError_ElementNotExists_Message"));

            isInitialized = true;
        }

        /// <inheritdoc/>
        public IEnumerable<ModelCurve> CreateIsogypsums(HostObject floor,
            double step, ElementId lineStyleId, string elevationBaseId)
        {
            var sourceIsogypsums =
                _isogypsumCurvesFactory.CreateIsogypsums(
                        floor, step, elevationBaseId)
                    .ToList();

            IEnumerable<ModelCurve> result;

            // A floor that gives no curves is reported and produces no model lines.
            if (sourceIsogypsums.IsEmpty())
            {
                Trace(floor);

                result = Enumerable.Empty<ModelCurve>();
            }

            else
            {
                var isogypsums =
                    _isogypsumGenerator.CreateIsogypsumModelLines(floor.Document,
                        sourceIsogypsums, lineStyleId)
                        .ToList();

                // Each created line gets the floor, step and base it came from written to it.
                foreach (var isogypsum in isogypsums)
                {
                    _isogypsumSource.Write(
                        isogypsum, floor, step, elevationBaseId);
                }

                result = isogypsums;
            }

            return result;
        }

        /// <summary>
        /// Сообщает об ошибке, если для пола не удалось построить изогипсы.
        /// </summary>
        /// <param name="floor">
        /// Пол, для которого не построены изогипсы.
        /// </param>
        private void Trace(HostObject floor)
        {
            // Before Initialize no failure definition exists, so a task dialog is shown in place
            // of a posted failure.
            if (!isInitialized)
            {
                var dialog = new TaskDialog(
                    Localizer.Translate("IronPython_NotInstalled_Title"))
                {
                    MainInstruction =
                        Localizer.Translate("IsogypsumError_ElementNotExists_Message"),
                    MainContent =
                        Localizer.Translate("IsogypsumError_ElementNotExists_Instruction"),
                    MainIcon = TaskDialogIcon.TaskDialogIconWarning,
                    TitleAutoPrefix = false
                };

                dialog.Show();
            }

            else
            {
                var exception = new FailureMessage(_notExistsFailureId);
                exception.SetFailingElement(floor.Id);

                // Posting the failure marks the floor as the failing element in Revit's warning
                // list.
                floor.Document.PostFailure(exception);
            }
        }
    }
}
