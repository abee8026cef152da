/*
 * Shows a progress window on its own STA thread, owned by the Revit main window, and feeds it step
 * names, progress values, log text and an elapsed-time clock. InitAndShow must run first: it
 * stores the application and the clamped view index, then blocks until the window thread has shown
 * the view. Steps form a tree tracked by _currentStep and _currentLevel under _lock, where
 * StartNewStep goes one level deeper and FinishStep goes back up. Closing the window calls Release
 * on the shared IReleasable and ends the window thread's dispatcher.
 */
using System;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ResultingSurfaceIoC.Entities.NewLoggerNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.EnvStepNS;
using ResultingSurfaceIoC.Entities.NewLoggerNS.MVVM.View;
using Timer = System.Timers.Timer;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

internal sealed class LoggerWindowController : INewLogger
{
    /// <summary>
    /// Release is called on this when the window is closed.
    /// </summary>
    private readonly IReleasable _releasable;
    private Autodesk.Revit.UI.UIApplication _application;
    private NewLoggerView _newLoggerView;
    /// <summary>
    /// A System.Timers timer, so its Elapsed handler runs on a thread-pool thread, not on the
    /// window thread.
    /// </summary>
    private Timer _time;
    /// <summary>
    /// Counts timer ticks rather than reading a clock; reset to zero when the window is created.
    /// </summary>
    private int runningTimeInSeconds;
    private int _currentLevel;
    private EnvStep _currentStep;
    private readonly object _lock = new object();
    /// <summary>
    /// Read by the window thread when it builds the view, so it is set before that thread starts.
    /// </summary>
    private int _viewInitialIndex;

    public LoggerWindowController(IReleasable releasable)
    {
        this._releasable = releasable;
    }

    public void InitAndShow(UIApplication application, string caption, int viewInitialIndex)
    {
        InitEmptyValues(application, viewInitialIndex);
        
        AutoResetEvent stop = new AutoResetEvent(false);
        Thread newWindowThread = new Thread(() => RunOnThread(stop, caption));
        // WPF windows need an STA thread; as a background thread it does not keep the process
        // alive.
        newWindowThread.SetApartmentState(ApartmentState.STA);
        newWindowThread.IsBackground = true;
        newWindowThread.Start();
        // Released by the window thread only after Show, so the view exists when InitAndShow
        // returns.
        stop.WaitOne(); // here we're waiting for the window and what not to be set up
    }

    /// <summary>
    /// Timer tick handler: each one-second tick adds a second and redraws the clock.
    /// </summary>
    private void RunOnThread(object sender, EventArgs e)
    {
        runningTimeInSeconds++;
        UpdateTime();
    }

    private void UpdateTime()
    {
        var elapsedTime = TimeSpan.FromSeconds(runningTimeInSeconds);
        // For example, 3725 seconds shows as "01:02:05".
        var time = $"{elapsedTime.Hours:00}:{elapsedTime.Minutes:00}:{elapsedTime.Seconds:00}";
        
        UpdateUI(time);
    }

    private void UpdateUI(string time)
    {
        _newLoggerView?.SetTimeText(time);
    }

    private void RunOnThread(AutoResetEvent stop, string caption)
    { 
        _newLoggerView =  new NewLoggerView(_viewInitialIndex, caption);
        // The interop helper lets a WPF window take the Win32 handle of the Revit main window as
        // its owner, which CenterOwner then centres on.
        var windowInterop = new WindowInteropHelper(_newLoggerView) {Owner = _application.MainWindowHandle};
        _newLoggerView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        runningTimeInSeconds = 0;
        _time = new Timer();
        _time.Interval = 1000;
        _time.Elapsed += RunOnThread;
        _newLoggerView.Closed += NewLoggerView_Closed;
        _time.Start();
        _newLoggerView.Show();
        stop.Set();
        // Draws "00:00:00" at once instead of waiting for the first tick.
        UpdateTime();
        // Pumps this thread's messages until NewLoggerView_Closed shuts the dispatcher down, which
        // lets the thread end.
        System.Windows.Threading.Dispatcher.Run();
    }

    private void NewLoggerView_Closed(object sender, EventArgs e)
    {
        _releasable.Release();
        ((Window)sender).Dispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Background);
    }

    private void InitEmptyValues(UIApplication uiApplication, int newLoggerView)
    {
        _application = uiApplication;
        _currentLevel = 0;
        _viewInitialIndex = FilterIndex( newLoggerView);
    }

    private int FilterIndex(int newLoggerView)
    {
        // Clamps to 1..3: 0 becomes 1, 7 becomes 3, 2 stays 2.
        if (newLoggerView < 1) return 1;
        if (newLoggerView > 3) return 3;
        return newLoggerView;
    }

    public void StopTimer()
    {
        _time?.Stop();
    }

    public EnvStep StartNewStep(string name, int viewIndex, EnvStep parent = null)
    {
        lock (_lock)
        {
            // An explicit parent wins; otherwise the new step nests under the current one.
            var step = parent ?? _currentStep;
            var newStep = new EnvStep(name, viewIndex, _currentLevel);
            if (step != null)
            {
                step.AddChild(newStep);
            }


            _currentStep = newStep;
            SubscribeOnEvents(newStep);
            // Raised once here so the progress bar shows the new step's starting values.
            newStep.InvokeIntValueChanged();
            // The step keeps the level it had before this increment: starting A at level 0 and
            // then B gives A level 0, B level 1, and _currentLevel 2.
            _currentLevel++;
            return newStep;
        }
    }

    /// <summary>
    /// A step without a name of its own: it shows the name of the step it nests under.
    /// </summary>
    public EnvStep StartNewStep(int childStepsCount = 1, EnvStep parent = null)
    {
        // childStepsCount is passed on as the view index; with no parent and no current step the
        // name is empty.
        return StartNewStep((parent ?? _currentStep)?.Name ?? string.Empty, childStepsCount, parent);
    }

    private void SubscribeOnEvents(EnvStep newStep)
    {
        UpdateMainText(newStep);
        SubscribeProgressBarEvent(newStep);
    }

    private void SubscribeProgressBarEvent(EnvStep newStep)
    {
        newStep.IntValueChanged += UpdateProgressBar;
    }

    private void UpdateProgressBar(int theValue, int theMaximum)
    {
        _newLoggerView?.UpdateProgressBar(theValue, theMaximum);
    }

    private void UpdateMainText(EnvStep theStep)
    {
        // _currentLevel here is still the new step's own level, as the increment comes after this
        // call.
        _newLoggerView?.SetText(theStep.Name, _currentLevel);
    }

    public void FinishStep(EnvStep step)
    {
        lock (_lock)
        {
            step.Finish();
            _currentStep = step.Parent;
            // Going back to the step's own level undoes its increment: finishing B above leaves A
            // current and _currentLevel 1.
            _currentLevel = step.Level;
        }
    }

    public void AppendLog(string text)
    {
        _newLoggerView?.AppendLog(text);
    }

    public void Close()
    {
        // Nothing to close if InitAndShow never created the view.
        if (_newLoggerView == null) return;

        // in case that we're on the same thread 
        if (_newLoggerView.Dispatcher.CheckAccess())
        {
            _newLoggerView.Close();
            return;
        }

        // Invoke blocks until the window thread has run Close.
        _newLoggerView.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
            new ThreadStart(_newLoggerView.Close));
    }

    public Window GetView()
    {
        return _newLoggerView;
    }

    public void ContinueTimer()
    {
        // Resumes after StopTimer; the seconds count carries on from where it paused.
        _time?.Start();
    }
}
