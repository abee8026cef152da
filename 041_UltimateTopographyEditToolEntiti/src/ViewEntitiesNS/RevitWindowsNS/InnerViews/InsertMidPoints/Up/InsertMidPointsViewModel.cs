/*
 * Holds the state of the insert-mid-points panel: an integer density level and an arc curve value,
 * both announced through PropertyChanged for binding. Setting either value, stepping the arc, and
 * running Undo or Insert record a PostAction on IoCContainer.CurrentState and then send Esc
 * through IoCContainer.PressKey. In keyboard selection mode, the preview and insert requests stop
 * before that step, but Undo does not. GetPreviewProperties reads both values back. SetArcCurve
 * and SetDensity write them without posting any action.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.UserCommonProperties;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up;

public class InsertMidPointsViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Smallest arc change that the ArcCurve setter accepts, and the amount each increase or
    /// decrease command moves the arc.
    /// </summary>
    private const double Step = 0.01;
    public event EventHandler? OnRequestClose;
    
    public void Close()
    {
        OnRequestClose?.Invoke(this, EventArgs.Empty);
    }
    /// <summary>
    /// Values that RoundValue snaps to: an arc value within 0.00001 of one of them is replaced by
    /// it.
    /// </summary>
    private readonly IList<double> _tickValues = new List<double> { 0, 0.5, 1 };
    public event PropertyChangedEventHandler? PropertyChanged;
    
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    private int _densityLevel;
    private double _arcCurve;
    
    public int DensityLevel
    {
        get => _densityLevel;
        set
        {
            _densityLevel = value;
            OnPropertyChanged(nameof(DensityLevel));
            
            // In keyboard selection mode the value is still stored and announced, but no preview
            // is requested.
            if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Keyboard))
            {
                return;
            }

            IoCContainer.CurrentState.PostAction = PostAction.InsertMidPointsPreview;    
            IoCContainer.PressKey.Esc();
        }
    }
    
    public double ArcCurve
    {
        get => _arcCurve;
        set
        {
            // Changes smaller than Step are dropped without notification, so going from 0.5 to
            // 0.505 leaves 0.5. This setter does not clamp to 0..1; only the step commands do.
            if (Math.Abs(value - _arcCurve) < Step)
            {
                return;
            }

            _arcCurve = RoundValue(value);
            OnPropertyChanged(nameof(ArcCurve));       

            if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Keyboard))
            {
                return;
            }

            IoCContainer.CurrentState.PostAction = PostAction.InsertMidPointsPreview;    
            IoCContainer.PressKey.Esc();
        }
    }

    private double RoundValue(double value)
    {
        // The Any check is needed because FirstOrDefault returns 0 when nothing matches, which
        // would turn every non-tick value into 0. For example, 0.499999 becomes 0.5 and 0.37 stays
        // 0.37.
        if (!_tickValues.Any(x => Math.Abs(x - value) < 0.00001))
        {
            return value;
        }
        
        return _tickValues.FirstOrDefault(x => Math.Abs(x - value) < 0.00001);
    }
    public RelayCommand UndoCommand => new(Undo);
    public RelayCommand InsertCommand => new(Insert);
    
    public RelayCommand DecreaseArcCommand => new(DecreaseArc);
    public RelayCommand IncreaseArcCommand => new(IncreaseArc);

    /// <summary>
    /// These assignments go through the setters, so building the view model already posts a preview
    /// request and an Esc unless keyboard mode is active. Because _arcCurve starts at 0, the value
    /// 0.5 passes the Step check.
    /// </summary>
    public InsertMidPointsViewModel()
    {
        DensityLevel = 2;
        ArcCurve = 0.5;
    }


    private void IncreaseArc(object obj)
    {
        double newValue = ArcCurve + Step;
        SetNewArcValueAndSedEsc(newValue);
    }

    /// <summary>
    /// Writes the field directly after clamping, bypassing the Step check and RoundValue. For
    /// example, 0.995 + 0.01 = 1.005 is stored as 1.
    /// </summary>
    private void SetNewArcValueAndSedEsc(double newValue)
    {
        var newRoundedValue = CheckArcCurveValue(newValue);

        _arcCurve = newRoundedValue;
        OnPropertyChanged(nameof(ArcCurve));

        if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Keyboard))
        {
            return;
        }

        IoCContainer.CurrentState.PostAction = PostAction.InsertMidPointsPreview;    
        IoCContainer.PressKey.Esc();
    }


    private void DecreaseArc(object obj)
    {
        double newValue = ArcCurve - Step;
        SetNewArcValueAndSedEsc(newValue);
    }
    
    private double CheckArcCurveValue(double newValue)
    {
        if (newValue > 1)
        {
            return 1;
        }
        if (newValue < 0)
        {
            return 0;
        }
        return newValue;
    }
    

    /// <summary>
    /// Unlike preview and insert, undo is posted even in keyboard selection mode.
    /// </summary>
    private void Undo(object obj)
    {
        IoCContainer.CurrentState.PostAction = PostAction.UndoInsertMidPoints;
        IoCContainer.PressKey.Esc();
    }

    private void Insert(object obj)
    {
        if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Keyboard))
        {
            return;
        }

        IoCContainer.CurrentState.PostAction = PostAction.InsertMidPoints;    
        IoCContainer.PressKey.Esc();
    }
    
    public (int Density,double ArcCurve) GetPreviewProperties() => (DensityLevel,ArcCurve);

    /// <summary>
    /// Skips the Step check, rounding, clamping and any posted action, so callers can update the
    /// displayed value without triggering a preview or an Esc.
    /// </summary>
    public void SetArcCurve(double value)
    {
        _arcCurve = value;
        OnPropertyChanged(nameof(ArcCurve));
    }
    
    public void SetDensity(int value)
    {
        _densityLevel = value;
        OnPropertyChanged(nameof(DensityLevel));
    }
}
