/*
 * Hands the element created by an intermediate sketch to the edit-sketch return event, but only on
 * the second external-event call after Raise. Init must run first to create the ExternalEvent.
 * Raise stores the position mark and fires the event; the first Execute only re-raises it. The
 * second Execute disables the curve-identification updater and forwards the created element id
 * with the mark. _case carries the phase between these calls.
 */
using UltimateTopographyEditTool.Consts.Numbers;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.CommonToolsNS.UndoRedoManagerNS;
using UltimateTopographyEditTool.Entities.UpdatersNS;
using UltimateTopographyEditTool.Common.EnumsNS;

namespace UltimateTopographyEditTool.Entities.EditSketchNS.AfterNewCreationReturnEventNS
{
    class AfterNewCreationSketchEventHandler : IExternalEventHandler, IAfterNewCreationReturnEvent
    {
        private readonly IUpdatersManager _updatersManager;
        private readonly IEditSketchReturnEvent _editSketchReturnEvent;
        private ExternalEvent _extEvent;
        /// <summary>
        /// Phase flag: ZeroNumber means the next Execute only re-raises, and OneNumber means it
        /// performs the return. Any other value makes Execute do nothing.
        /// </summary>
        private int _case;
        private PositionMark _positionMark;

        public AfterNewCreationSketchEventHandler(
            IUpdatersManager updatersManager,
            IEditSketchReturnEvent editSketchReturnEvent)
        {
            _updatersManager = updatersManager;
            _editSketchReturnEvent = editSketchReturnEvent;
        }

        public void Execute(UIApplication app)
        {
            int case_ = _case;

            // First pass: switch to the second phase and queue this handler again, so Return runs
            // on a later external-event call.
            if (case_ == NumNumbers.ZeroNumber)
            {
                _case = NumNumbers.OneNumber;
                _extEvent.Raise();
                return;
            }

            if (case_ != NumNumbers.OneNumber)
                return;

            // Reset before Return so that the next Raise starts again from the first phase.
            _case = NumNumbers.ZeroNumber;

            Return();
        }

        private void Return()
        {
            // The updater is turned off before the created element id is read and forwarded.
            DisableUpdater();

            ElementId createdElementId = GetCreatedElemId();
            _editSketchReturnEvent.Raise(createdElementId, _positionMark);
        }


        private ElementId GetCreatedElemId()
        {
            return _updatersManager.GetIntermediateSketchCreatedElementId();
        }

        private void DisableUpdater()
        {
            _updatersManager.SetUpdaterEnable(UpdaterType.CurvesIdentifyAfterCreation, BoolNums.False);
        }

        public string GetName()
        {
            return nameof(AfterNewCreationSketchEventHandler);
        }

        public void Init()
        {
            _extEvent = ExternalEvent.Create(this);
            _case = NumNumbers.ZeroNumber;
        }

        /// <summary>
        /// Resetting _case restarts the two-step sequence even if an earlier one was midway. If
        /// Init has not run, the mark is stored but nothing is raised.
        /// </summary>
        public void Raise(PositionMark positionMark)
        {
            _case = NumNumbers.ZeroNumber;
            _positionMark = positionMark;

            ExternalEvent externalEvent = _extEvent;
            if (!(externalEvent is { }))
                return;

            externalEvent.Raise();
        }
    }
}
