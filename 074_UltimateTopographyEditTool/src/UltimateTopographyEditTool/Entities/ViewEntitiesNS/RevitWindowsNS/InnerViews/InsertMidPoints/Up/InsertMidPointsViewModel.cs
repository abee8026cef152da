/*
 * View model for inserting mid points, holding a density level and an arc curve that drive a live
 * preview. Whenever either value changes and the topo handler's preview state is not Indefinite,
 * it sets the state to Draw and reruns the preview through ServiceLocator. Commands step the arc,
 * undo or accept, and the preview code reads both values back through GetPreviewProperties.
 * SetArcCurve and SetDensity update values without triggering a preview.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up
{
    public class InsertMidPointsViewModel : INotifyPropertyChanged
    {
        public event EventHandler OnRequestClose;

        private readonly System.Collections.Generic.IList<double> _arcValues =
            new System.Collections.Generic.List<double> { -1, 0, 1 };

        private int _density;
        private double _arcCurve;

        /// <summary>
        /// Setting DensityLevel already calls ServiceLocator, so the topo handler must be available
        /// before this view model is built. The ArcCurve assignment returns early because the value
        /// is already 0.
        /// </summary>
        public InsertMidPointsViewModel()
        {
            this.DensityLevel = 0;
            this.ArcCurve = 0;
        }
        public void Close()
        {
            this.OnRequestClose?.Invoke(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// There is no equality check, so every assignment notifies and, outside the Indefinite
        /// state, redraws the preview.
        /// </summary>
        public int DensityLevel
        {
            get => _density;
            set
            {
                _density = value;
                OnPropertyChanged(nameof(DensityLevel));
                if (ServiceLocator.GetTopoHandler().GetPreviewState().Equals(CacheStore.Indefinite)) return;
                ServiceLocator.GetTopoHandler().SetPreviewState(CommandId.Draw);
                ServiceLocator.GetPreviewManager().RunPreview();
            }
        }

        public double ArcCurve
        {
            get => _arcCurve;
            set
            {
                // Changes smaller than 0.01 are ignored. For example, moving from 0.30 to 0.305
                // neither stores a value nor redraws.
                if (Math.Abs(value - _arcCurve) < 0.01)
                    return;

                _arcCurve = FitValue(value);
                OnPropertyChanged(nameof(ArcCurve));
                if (ServiceLocator.GetTopoHandler().GetPreviewState().Equals(CacheStore.Indefinite)) return;
                ServiceLocator.GetTopoHandler().SetPreviewState(CommandId.Draw);
                ServiceLocator.GetPreviewManager().RunPreview();
            }
        }

        /// <summary>
        /// Values within 0.09 of -1, 0 or 1 snap to that value; others pass through unchanged.
        /// Because the targets are 1 apart, the 0.25 search finds the same target. For example,
        /// 0.95 becomes 1 and 0.5 stays 0.5.
        /// </summary>
        private double FitValue(double value)
        {
            if (!_arcValues.Any(i => Math.Abs(i - value) < 0.09)) return value;

            return _arcValues.FirstOrDefault(i => Math.Abs(i - value) < 0.25);
        }

        public RelayCommand UndoCommand => new RelayCommand(ExecuteUndoCommand);

        public RelayCommand InsertCommand => new RelayCommand(ExecuteInsertCommand);

        public RelayCommand DecreaseArcCommand => new RelayCommand(DecreaseArcCurve);

        public RelayCommand IncreaseArcCommand => new RelayCommand(IncreaseArcCurve);

        private void IncreaseArcCurve(object obj)
        {
            var value = this.ArcCurve + 0.01;
            ExecuteArcCurveCommand(value);
        }

        /// <summary>
        /// Writes the field directly, bypassing the setter's snapping and 0.01 guard. The value is
        /// clamped to [-1, 1], so 0.995 + 0.01 gives 1.
        /// </summary>
        private void ExecuteArcCurveCommand(double value)
        {
            var newValue = CheckIfIsInLimits(value);
            this._arcCurve = newValue;
            OnPropertyChanged(nameof(ArcCurve));
            if (ServiceLocator.GetTopoHandler().GetPreviewState().Equals(CacheStore.Indefinite)) return;
            ServiceLocator.GetTopoHandler().SetPreviewState(CommandId.Draw);
            ServiceLocator.GetPreviewManager().RunPreview();
        }

        private void DecreaseArcCurve(object obj)
        {
            var value = this.ArcCurve - 0.01;
            ExecuteArcCurveCommand(value);
        }

        private double CheckIfIsInLimits(double value)
        {
            if (value > 1) return 1;
            if (value < -1) return -1;

            return value;
        }

        /// <summary>
        /// Requests an undo regardless of the current preview state.
        /// </summary>
        private void ExecuteUndoCommand(object obj)
        {
            ServiceLocator.GetTopoHandler().SetPreviewState(CommandId.Undo);
            ServiceLocator.GetPreviewManager().RunPreview();
        }

        private void ExecuteInsertCommand(object obj)
        {
            if (ServiceLocator.GetTopoHandler().GetPreviewState().Equals(CacheStore.Indefinite)) return;
            ServiceLocator.GetTopoHandler().SetPreviewState(CommandId.Accept);
            ServiceLocator.GetPreviewManager().RunPreview();
        }

        public (int level, double value) GetPreviewProperties()
        {
            return (DensityLevel, ArcCurve);
        }

        /// <summary>
        /// Updates the arc curve and notifies the UI without redrawing, so the preview code can
        /// push values back without starting another preview.
        /// </summary>
        public void SetArcCurve(double value)
        {
            _arcCurve = value;
            OnPropertyChanged(nameof(ArcCurve));
        }

        public void SetDensity(int value)
        {
            _density = value;
            OnPropertyChanged(nameof(DensityLevel));
        }
    }
}
