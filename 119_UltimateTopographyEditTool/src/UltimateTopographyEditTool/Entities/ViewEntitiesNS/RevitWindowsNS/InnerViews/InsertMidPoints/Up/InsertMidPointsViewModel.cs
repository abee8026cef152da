/*
 * View model for the insert-midpoints panel. It holds a density level and an arc curvature that
 * bindings read and GetPreviewProperties returns as a pair. Changing either value through its
 * setter or through the arc step commands notifies the UI. Then, unless the active document's
 * command state equals PickState.ADD_POINTS_UP, it sets the state to ADD_POINTS_DOWN and raises
 * the shared external event handler. UndoCommand and InsertCommand use the same
 * set-state-then-raise pattern with UNDO and APPLY_ADD_POINTS.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Properties;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up
{
    public class InsertMidPointsViewModel : INotifyPropertyChanged
    {
        public event EventHandler OnRequestClose; // Событие закрытия окна
        public void Close() { OnRequestClose?.Invoke(this, EventArgs.Empty); } // Метод для закрытия окна

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// These are the snap targets for the arc curvature; ArcCurveCorrect replaces any value
        /// within 0.05 of one of them with that target.
        /// </summary>
        private readonly IList<double> ArcValues = new List<double> { -1, 0, 1 };

        /// <summary>
        /// Both assignments go through the public setters, so density 1 notifies and may raise the
        /// external event. ArcCurve = 0 equals the field's default of 0, so the 0.01 guard returns
        /// before any notification.
        /// </summary>
        public InsertMidPointsViewModel()
        {
            DensityLevel = 1;
            ArcCurve = 0;
        }

        private int _densityLevel;
        public int DensityLevel
        {
            get => _densityLevel;
            set
            {
                _densityLevel = value;
                OnPropertyChanged(StringResolver.Lookup2(-1193639531));

                // While the state equals ADD_POINTS_UP, the new value is stored and announced, but
                // no external request is made.
                if (ServiceContainer.GetActiveUIDocument().CommandState().Equals(PickState.ADD_POINTS_UP))
                    return;

                ServiceContainer.GetActiveUIDocument().CommandState(CommandId.ADD_POINTS_DOWN);
                ServiceContainer.GetExternalEventHandler().Raise();
            }
        }

        private double _arcCurve;

        public double ArcCurve
        {
            get => _arcCurve;
            set
            {
                // Changes under 0.01 are ignored entirely: moving from 0.30 to 0.305 does nothing,
                // and no notification is sent.
                if (Math.Abs(value - _arcCurve) < 0.01)
                    return;

                // This snaps but does not clamp: 0.97 becomes 1, 0.5 stays 0.5, and 1.2 is stored
                // unchanged; only the step commands clamp.
                _arcCurve = ArcCurveCorrect(value);
                OnPropertyChanged(StringResolver.Lookup2(-1193639834));

                if (ServiceContainer.GetActiveUIDocument().CommandState().Equals(PickState.ADD_POINTS_UP))
                    return;

                ServiceContainer.GetActiveUIDocument().CommandState(CommandId.ADD_POINTS_DOWN);
                ServiceContainer.GetExternalEventHandler().Raise();
            }
        }

        private double ArcCurveCorrect(double a)
        {
            // The targets are 1 apart and the tolerance is 0.05, so at most one target can match,
            // and FirstOrDefault returns that one.
            bool isMiddleCurvature = ArcValues.Any(s => Math.Abs(s - a) < 0.05);
            if (!isMiddleCurvature) return a;
            return ArcValues.FirstOrDefault(s => Math.Abs(s - a) < 0.05);
        }

        #region Commands

        public RelayCommand UndoCommand
        {
            get
            {
                // Every read of the property builds a new RelayCommand; unlike InsertCommand, this
                // action raises the handler without checking the current state.
                return new RelayCommand((obj) =>
                {
                    ServiceContainer.GetActiveUIDocument().CommandState(CommandId.UNDO);
                    ServiceContainer.GetExternalEventHandler().Raise();
                });
            }
        }

        public RelayCommand InsertCommand
        {
            get
            {
                return new RelayCommand((obj) =>
                {
                    if (ServiceContainer.GetActiveUIDocument().CommandState().Equals(PickState.ADD_POINTS_UP)) { return; };
                    ServiceContainer.GetActiveUIDocument().CommandState(CommandId.APPLY_ADD_POINTS);
                    ServiceContainer.GetExternalEventHandler().Raise();
                });
            }
        }

        public RelayCommand DecreaseArcCommand
        {
            get
            {
                return new RelayCommand((obj) =>
                {
                    var newValue = ArcCurve - 0.01;
                    StepArcCurve(newValue);
                });
            }
        }

        public RelayCommand IncreaseArcCommand
        {
            get
            {
                return new RelayCommand((obj) =>
                {
                    var newValue = ArcCurve + 0.01;
                    StepArcCurve(newValue);
                });
            }
        }

        /// <summary>
        /// This writes the field directly, bypassing the setter's 0.01 guard and its snapping, and
        /// only clamps. For example, 0.995 + 0.01 = 1.005 is stored as 1.
        /// </summary>
        private void StepArcCurve(double newValue)
        {
            _arcCurve = ClampArcValue(newValue);
            OnPropertyChanged(StringResolver.Lookup2(-1193639834));

            if (ServiceContainer.GetActiveUIDocument().CommandState().Equals(PickState.ADD_POINTS_UP))
                return;

            ServiceContainer.GetActiveUIDocument().CommandState(CommandId.ADD_POINTS_DOWN);
            ServiceContainer.GetExternalEventHandler().Raise();
        }

        private double ClampArcValue(double newValue)
        {
            if (newValue > 1) return 1;
            if (newValue < -1) return -1;
            return newValue;
        }

        #endregion Commands

        public (int, double) GetPreviewProperties()
        {
            return (_densityLevel, _arcCurve);
        }

        /// <summary>
        /// SetArcCurve and SetDensity update and notify without snapping, clamping or raising the
        /// external event, so they never trigger a new request.
        /// </summary>
        public void SetArcCurve(double value)
        {
            _arcCurve = value;
            OnPropertyChanged(StringResolver.Lookup2(-1193639834));
        }

        public void SetDensity(int value)
        {
            _densityLevel = value;
            OnPropertyChanged(StringResolver.Lookup2(-1193639531));
        }
    }
}
