namespace SoftscapeArea; // the tool's own global classes: other parts hold global classes of the same names
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS; // the view cube cases, which 161 holds
using Point = System.Drawing.Point;
using SystemEnv = System.Environment;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using SoftscapeArea.Entities;
using Dir = Autodesk.Revit.DB.Rectangle;

// ReSharper disable ArrangeTypeModifiers
// ReSharper disable ArrangeTypeMemberModifiers
// ReSharper disable BuiltInTypeReferenceStyle
// ReSharper disable InconsistentNaming
// ReSharper disable RedundantBoolCompare

/// <summary>
/// Class that reads UI journal file
/// and gets camera directions from events.
/// </summary>
sealed class JournalWatcher
{
    /// <summary>
    /// Journal file path.
    /// </summary>
    private string _recordingPath;

    /// <summary>
    /// Length stream byte of file journal.
    /// </summary>
    private long _streamPos;

    /// <summary>
    /// Global active UIDocument.
    /// </summary>
    private UIDocument _uiDoc;

    /// <summary>
    /// Moment of processing.
    /// </summary>
    private DateTime _moment;

    /// <summary>
    /// Needed UI View for get camera direction.
    /// </summary>
    private UIView _currView;

    /// <summary>
    /// Continue to read journal file flag.
    /// </summary>
    private bool _runningFlag;

    /// <summary>
    /// Compared view in zoom to fit cases.
    /// </summary>
    private Autodesk.Revit.DB.View _currentView;

    /// <summary>
    /// Need for subscription UIApplication.ViewActivated after move to another model.
    /// </summary>
    private UIApplication _uiapp;

    /// <summary>
    /// Zoom to fit event.
    /// </summary>
    private Action<XYZ, XYZ> _event;

    /// <summary>
    /// List of Zoom to fit cases.
    /// </summary>
    private readonly IList<ZoomTarget> _eventHandlers = Enum.GetValues(typeof(ZoomToFitCase)).Cast<ZoomToFitCase>()
        .Select(e => new ZoomTarget(e)).ToList();

    /// <summary>
    /// Collection of six default camera vectors.
    /// </summary>
    private readonly IList<XYZ> _vectors = new List<XYZ>
    {
        XYZ.BasisX,
        XYZ.BasisY,
        XYZ.BasisZ,
        XYZ.BasisX.Negate(),
        XYZ.BasisY.Negate(),
        XYZ.BasisZ.Negate()
    };

    // :: public methods:

    /// <summary>
    /// Subscribes the watcher to UIApplication.ViewActivated event.
    /// Gets few global variables.
    /// </summary>
    /// <param name="uiapp">Revit UIApplication.</param>
    /// 
    public void Start(UIApplication uiapp)
    {
        // Kept so Stop can detach the same handler; without it Stop returns early.
        _uiapp = uiapp;
        uiapp.ViewActivated += _SetViewOnActivate;
        _uiDoc = uiapp.ActiveUIDocument;
        _moment = DateTime.Now;
        _recordingPath = uiapp.Application.RecordingJournalFilename;
        // Starts reading at the current end so entries written before Start are never replayed.
        // FileShare.ReadWrite lets the host keep writing the journal while it is open here.
        using (var fileStream = new FileStream(_recordingPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            _streamPos = fileStream.Length;
        // Null when no open UIView shows the active graphical view; _CheckFile then skips the
        // tick.
        _currView = _FindCurrentUIView();
        _currentView = _uiDoc.ActiveGraphicalView;
        _runningFlag = true;
        // Arms the first one-shot timer; each tick re-arms the next one while _runningFlag stays
        // true.
        _CreateSubscription();
    }
    
    /// <summary>
    /// Finds current window of view.
    /// </summary>
    /// <returns>UIView instance of current window.</returns>
    /// 
    private UIView _FindCurrentUIView() =>
        _uiDoc.GetOpenUIViews().FirstOrDefault(_CheckView);
    
    /// <summary>
    /// Event handler ViewActivated.
    /// Gets flowing UIView and View.
    /// </summary>
    /// <param name="sender">Event sender.</param>
    /// <param name="e">Event args.</param>
    /// 
    private void _SetViewOnActivate(object sender, ViewActivatedEventArgs e)
    {
        _currView = _FindCurrentUIView();
        _currentView = e.CurrentActiveView;
    }

    /// <summary>
    /// Creates threads subscription.
    /// </summary>
    private void _CreateSubscription()
    {
        // AutoReset is false so a slow read, including the sleep below, never overlaps the next
        // tick.
        var timer = new System.Timers.Timer
        {
            AutoReset = false,
            Interval = 300.0d,
            Enabled = true
        };
        timer.Elapsed += _OnTimedEvent;
        timer.Start();
    }

    /// <summary>
    /// Counts how many file journal 
    /// changed in time interval.
    /// </summary>
    /// <param name="source">Event sender.</param>
    /// <param name="e">Event args.</param>
    /// 
    private void _OnTimedEvent(object source, ElapsedEventArgs e)
    {
        _CheckFile();
        // Stop only clears the flag, so one tick already in progress still finishes its read
        // before the chain ends.
        if (!_runningFlag) return;
        _CreateSubscription();
    }

    /// <summary>
    /// Get last binary data and applies it 
    /// to zoom to fit case.
    /// </summary>
    /// 
    private void _CheckFile()
    {
        var currMoment = DateTime.Now;
        // Drops ticks closer than 300 ms to the last accepted one; the timer fires about every 300
        // ms, so an early tick can skip one cycle.
        if ((currMoment - _moment).TotalMilliseconds < 300.0) return;
        {
            _moment = currMoment;
            // Journal growth is ignored while the cursor is outside the view window, and
            // _streamPos is not advanced, so those lines are read on the next tick the cursor is
            // inside.
            var view = _currView;
            if(view == null || !_HasMouseOnView(System.Windows.Forms.Cursor.Position, view.GetWindowRectangle()))
                return;
        }
        using (var fileStream = new FileStream(_recordingPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
        {
            var pos = fileStream.Length;
            if (pos == _streamPos) return;
            // Only the bytes appended since the last read are parsed, then the offset moves to the
            // new end.
            fileStream.Seek(_streamPos, SeekOrigin.Begin);
            _streamPos = pos;
            using (var streamReader = new StreamReader(fileStream, Encoding.Default))
            {
                // Only the first line whose whole text equals a case name counts; later zoom
                // entries in the same chunk are dropped.
                var merged = streamReader.ReadToEnd()
                    .Split(new[]{SystemEnv.NewLine}, StringSplitOptions.RemoveEmptyEntries)
                    .Select(_FindCase).FirstOrDefault(x => x != null);
                if (merged == null) return;
                // Cases without fixed directions use the current view, e.g. a view direction of
                // (0,0,1) gives (0,0,-1).
                var upDir = merged.GetViewDirection() ?? _currentView.ViewDirection.Negate();
                var tranDir = merged.GetUpVector() ?? _FindRightVectorBy(merged);
                // avoid collecting unnecessary middle MButtonDblClk views
                if (!merged.Type.Equals(ZoomToFitCase.MButtonDblClk)) Thread.Sleep(1000);
                _event?.Invoke(upDir, tranDir);
                if (AppConfig.GetCurrentPhase() == CommandId.Environment)
                {
                    AppConfig.SetStage(WorkStage.Active);
                    // Brings the add-in window forward only during the Environment command.
                    NativeMethods.SetForegroundWindow();
                }
            }
        }
    }

    /// <summary>
    /// Finds specific case than corresponds to the last read key.
    /// </summary>
    /// <returns>Specific case.</returns>
    /// 
    private ZoomTarget _FindCase(string line)
    {
        // Exact, case-sensitive match on the whole journal line.
        return _eventHandlers.FirstOrDefault(x => x.Name == line);
    }

    /// <summary>
    /// Finds is the mouse is over the view.
    /// </summary>
    /// <param name="point">instance of System.Drawing.Point of cursor.</param>
    /// <param name="rect">View rectangle size.</param>
    private bool _HasMouseOnView(Point point, Dir rect)
    {
        // Strict comparisons, so a cursor exactly on the window border counts as outside.
        return point.X > rect.Left
            && point.X < rect.Right
            && point.Y > rect.Top
            && point.Y < rect.Bottom;
    }

    /// <summary>
    /// Gets current camera right vector by specific type.
    /// </summary>
    /// <param name="value">Specific case ZoomToFitCase</param>
    /// <returns>Right camera vector</returns>
    /// 
    private XYZ _FindRightVectorBy(ZoomTarget value)
    {
        if (value.Type.Equals(ZoomToFitCase.MButtonDblClk))
            return _currentView.RightDirection;

        // Picks the basis vector closest in angle to the current right direction. When several are
        // equally close, OrderBy keeps list order, so the earlier one wins.
        return _vectors.Where(x => x.X == 1.0d
                                   || x.X == -1.0d && _currentView.RightDirection.X == 1.0d
                                   || (x.Y == 1.0d || x.Y == -1.0d &&
                                       _currentView.RightDirection.Y == 1.0d)
                                   || (x.Z == 1.0d || x.Z == -1.0d &&
                                       _currentView.RightDirection.Z == 1.0d))
            .OrderBy(x => _currentView.RightDirection.AngleTo(x)).FirstOrDefault();
    }

    /// <summary>
    /// Stops reading the journal file and unsubscribes from view activation.
    /// </summary>
    public void Stop()
    {
        // Safe to call before Start; it then does nothing.
        if (_uiapp == null) return;
        _uiapp.ViewActivated -= _SetViewOnActivate;
        _runningFlag = false;
    }

    /// <summary>
    /// Add method to this event in the listener class to create custom logic methods.
    /// </summary>
    /// <param name="value">Method by the action delegate type.</param>
    /// 
    public void AddZoomHandler(Action<XYZ, XYZ> value)
    {
        // Handlers run on the timer thread, not on the Revit API thread.
        _event += value;
    }

    /// <summary>
    /// Remove method to this event in the listener class to create custom logic methods.
    /// </summary>
    /// <param name="value">Method by the action delegate type.</param>
    /// 
    public void RemoveZoomHandler(Action<XYZ, XYZ> value)
    {
        _event -= value;
    }

    /// <summary>
    /// Finds is the UIView shows the active graphical view.
    /// </summary>
    /// <param name="v">Current UIView instance.</param>
    /// <returns></returns>
    private bool _CheckView(UIView v)
    {
        // Compares against the document's current active view on each call, not a cached one.
        return v.ViewId.Equals(_uiDoc.ActiveGraphicalView.Id);
    }
}
