/*
 * Shows a progress window on its own thread and records a tree of nested steps: StartNewStep and
 * FinishStep move a current-step pointer and a depth level under one lock, while the timer, log
 * and close calls act on the window once InitAndShow has run.
 */
namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.MVVM.View;

/// <inheritdoc />
internal sealed partial class ViewLogger : INewLogger
{
    #region Fields

    private readonly IFinalizable _finalizable;
    private UIApplication? _uiApplication;
    private NewLoggerView? _view;
    private System.Timers.Timer? _timer;
    private int _elapsedSeconds;
    private int _currentLevel;
    private EnvStep? _currentStep;
    private int _totalSteps;
    private readonly object _lock = new();

    #endregion

    #region Constructors

    /// <inheritdoc />
    public ViewLogger(IFinalizable finalizable)
    {
        _finalizable = finalizable;
    }

    #endregion

    #region Public Methods

    public void InitAndShow(UIApplication uiApplication, string title, int totalSteps)
    {
        Initialize(uiApplication, totalSteps);

        AutoResetEvent readyEvent = new(false);

        // WPF windows need an STA thread; as a background thread it will not keep the process
        // alive, and WaitOne blocks the caller until readyEvent, handed to RunView, is signalled.
        Thread viewThread = new(() => RunView(title, readyEvent));
        viewThread.SetApartmentState(ApartmentState.STA);
        viewThread.IsBackground = true;
        viewThread.Start();

        readyEvent.WaitOne();
    }

    public void StopTimer()
    {
        _timer?.Stop();
    }

    public EnvStep StartNewStep(string name, int maxValue, EnvStep? parent = null)
    {
        lock (_lock)
        {
            // Without an explicit parent the step nests under the current one; starting from level
            // 0, a first step gets level 0, a nested step gets level 1, and the counter then reads
            // 2.
            EnvStep? parentStep = parent ?? _currentStep;
            EnvStep step = new(name, maxValue, _currentLevel);

            parentStep?.AddChild(step);

            _currentStep = step;
            SubscribeToStep(step);
            step.InvokeIntValueChanged();
            _currentLevel++;

            return step;
        }
    }

    public void FinishStep(EnvStep step)
    {
        lock (_lock)
        {
            step.Finish();
            _currentStep = step.Parent;
            // Finishing that level-1 step resets the counter to 1, so the next step started is its
            // sibling at the same depth.
            _currentLevel = step.Level;
        }
    }

    public void AppendLog(string text)
    {
        _view?.AppendLog(text);
    }

    public void Close()
    {
        if (_view is null)
        {
            return;
        }

        // Closes directly when called on the window's own thread; from any other thread, Invoke
        // marshals the call and waits for it.
        if (_view.Dispatcher.CheckAccess())
        {
            _view.Close();
            return;
        }

        _view.Dispatcher.Invoke(DispatcherPriority.Normal, new ThreadStart(_view.Close));
    }

    public Window GetView()
    {
        return _view!;
    }

    public void ContinueTimer()
    {
        _timer?.Start();
    }

    #endregion
}
