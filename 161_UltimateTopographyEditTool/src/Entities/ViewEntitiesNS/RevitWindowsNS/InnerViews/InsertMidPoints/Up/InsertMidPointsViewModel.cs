/*
 * Holds the state behind the midpoint insertion panel: an integer density level and an arc curve
 * value. Each change raises PropertyChanged. Unless the shared IoCContainer.CurrentState is still
 * in Selecting mode, it then stores PostAction.UpdatePreview there and calls PressKey.Esc(). Undo
 * and Insert follow the same path with their own post actions. SetArcCurve and SetDensity change
 * the values without that step, and GetPreviewProperties returns both values.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.MVVM.Misc;
using UltimateTopographyEditTool.IoC;
using UltimateTopographyEditTool.Properties;

namespace UltimateTopographyEditTool.Entities.ViewEntitiesNS.RevitWindowsNS.InnerViews.InsertMidPoints.Up;

/// <summary>
/// Тонкий ViewModel без связи с окном ревита
/// </summary>
public class InsertMidPointsViewModel : INotifyPropertyChanged
{
    public event EventHandler? OnRequestClose;

    /// <summary>
    /// Does nothing when no handler is subscribed.
    /// </summary>
    public void Close()
    {
        var handler = OnRequestClose;
        if (handler == null)
            return;

        handler(this, EventArgs.Empty);
    }

    public event PropertyChangedEventHandler PropertyChanged;
    /// <summary>
    /// Used by RoundValue: a value within 1e-9 of -1, 0 or 1 is replaced by that exact tick.
    /// </summary>
    private readonly IList<double> _tickValues = new List<double>() { -1, 0, 1 };
    private int _densityLevel;
    private double _arcCurve;
    private const double Step = 0.01;

    public InsertMidPointsViewModel()
    {
        DensityLevel = 0;
        ArcCurve = 0.0;
    }

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        var handler = PropertyChanged;
        if (handler == null)
            return;

        handler(this, new PropertyChangedEventArgs(propertyName));
    }

    public int DensityLevel
    {
        get => _densityLevel;
        set
        {
            _densityLevel = value;
            OnPropertyChanged();

            // While selecting, only the notification is raised and no post action is stored.
            if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Selecting))
                return;

            IoCContainer.CurrentState.PostAction = PostAction.UpdatePreview;
            IoCContainer.PressKey.Esc();
        }
    }

    public double ArcCurve
    {
        get => _arcCurve;
        set
        {
            // Changes smaller than Step are ignored, so setting 0.205 when the value is 0.2 keeps
            // 0.2, with no notification and no preview request.
            if (Math.Abs(value - _arcCurve) < Step)
                return;

            // This setter does not clamp, so only the increase and decrease buttons keep the value
            // within [-1, 1].
            _arcCurve = RoundValue(value);
            OnPropertyChanged();

            if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Selecting))
                return;

            IoCContainer.CurrentState.PostAction = PostAction.UpdatePreview;
            IoCContainer.PressKey.Esc();
        }
    }

    private double RoundValue(double value)
    {
        return !_tickValues.Any(x => Math.Abs(x - value) < 1e-9)
            ? value
            : _tickValues.FirstOrDefault(x => Math.Abs(x - value) < 1e-9);
    }

    #region field

    /// <summary>
    /// Each read of these properties builds a new RelayCommand.
    /// </summary>
    public RelayCommand UndoCommand => new(
        Undo
    );

    public RelayCommand InsertCommand => new(
        Insert
    );

    public RelayCommand DecreaseArcCommand => new(
        DecreaseArc
    );

    public RelayCommand IncreaseArcCommand => new(
        IncreaseArc
    );

    #endregion

    #region method

    private void IncreaseArc(object? obj)
    {
        var value = ArcCurve + Step;
        SetNewArcValueAndSedEsc(value);
    }

    /// <summary>
    /// Skips the setter's Step check and rounding: it clamps the value, writes the field and
    /// notifies directly. For example, 0.995 + 0.01 = 1.005 is stored as 1.
    /// </summary>
    private void SetNewArcValueAndSedEsc(double newValue)
    {
        var newArcCurveValue = CheckArcCurveValue(newValue);

        _arcCurve = newArcCurveValue;
        OnPropertyChanged(nameof(ArcCurve));

        if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Selecting))
            return;

        IoCContainer.CurrentState.PostAction = PostAction.UpdatePreview;
        IoCContainer.PressKey.Esc();
    }

    private void DecreaseArc(object? obj)
    {
        var value = ArcCurve - Step;
        SetNewArcValueAndSedEsc(value);
    }

    private double CheckArcCurveValue(double newValue)
    {
        if (newValue > 1)
        {
            return 1;
        }

        if (newValue < -1)
        {
            return -1;
        }

        return newValue;
    }

    private void Undo(object? obj)
    {
        // Unlike Insert, Undo is not blocked in Selecting mode.
        IoCContainer.CurrentState.PostAction = PostAction.Undo;
        IoCContainer.PressKey.Esc();
    }

    private void Insert(object? obj)
    {
        //Не обрабатывать нажатие, пока не выбраны нужные объекты
        if (IoCContainer.CurrentState.SelectionMode.Equals(SelectionMode.Selecting))
            return;

        IoCContainer.CurrentState.PostAction = PostAction.Insert;
        IoCContainer.PressKey.Esc();
    }

    #endregion

    #region public method

    /// <summary>
    /// Values are returned in the order (DensityLevel, ArcCurve).
    /// </summary>
    public (int, double) GetPreviewProperties()
    {
        return new ValueTuple<int, double>(DensityLevel, ArcCurve);
    }

    /// <summary>
    /// Skips the Step check, rounding, clamping and preview request that the ArcCurve setter
    /// applies.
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

    #endregion
}
