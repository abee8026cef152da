/*
 * Watches Revit's recording journal for entries naming a zoom-to-fit case and reacts to them.
 * StartListening records the journal's current length and view, then starts a one-shot timer that
 * runs a check about every 300 ms. Each check reads only the bytes appended since the last read
 * and looks for the first line containing a case name. For a match it raises ActiveViewZoomToFit
 * with a view and right direction, then sends either Esc or a Shift tap. ViewActivated keeps the
 * cached document, UI view and view current, and StopListening ends the timer chain.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using Timer = System.Timers.Timer;
namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS
{
  internal class JournalListener : IJournalListener
  {
    private readonly IPressKey _pressKey;
    private readonly ICurrentState _currentState;
    private string _journalFilename;
    private long _lastLength;
    private UIDocument _uiDoc;
    private const int IntervalInMs = 300;
    private DateTime _lastDateTime;
    private UIView _uiView;
    private bool _isActive;
    private View _view;
    private UIApplication _uiApp;
    private readonly IList<ZoomToFitCaseInstance> _zoomToFitInstances;
    private readonly IList<XYZ> _basicDirections;
    public event Action<XYZ, XYZ> ActiveViewZoomToFit;

    public JournalListener(IPressKey pressKey, ICurrentState currentState)
    {
      // One cached instance per enum value, in declaration order; GetZoomToFitInstance tests a
      // line against them in this order.
      _zoomToFitInstances = Enum.GetValues(typeof(ZoomToFitCase)).Cast<ZoomToFitCase>()
        .Select(s => new ZoomToFitCaseInstance(s))
        .ToList();
      // The six axis directions from which CalculateRightDirection picks a right direction.
      _basicDirections = new List<XYZ>
      {
        XYZ.BasisX,
        XYZ.BasisY,
        XYZ.BasisZ,
        XYZ.BasisX.Negate(),
        XYZ.BasisY.Negate(),
        XYZ.BasisZ.Negate()
      };
      _pressKey = pressKey;
      _currentState = currentState;
    }

        public void StartListening(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _uiDoc = uiApplication.ActiveUIDocument;
            uiApplication.ViewActivated += OnViewActivated;
            // Only the length read here is kept, so journal text written before listening starts
            // is never examined.
            _journalFilename = uiApplication.Application.RecordingJournalFilename;
            _lastDateTime = DateTime.Now;

            using (FileStream stream = new FileStream(_journalFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                _lastLength = stream.Length;
            }

            _uiView = GetUIView();
            _view = _uiDoc.ActiveGraphicalView;
            _isActive = true;
            StartTimer();
        }

        private UIView GetUIView()
    {
      return _uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(_uiDoc.ActiveGraphicalView.Id));
    }

    private void OnViewActivated(object sender, ViewActivatedEventArgs e)
    {
      _uiDoc = _uiApp.ActiveUIDocument;
      _uiView = GetUIView();
      _view = e.CurrentActiveView;
    }

    /// <summary>
    /// AutoReset is false, so the timer fires once; Changed starts a new one only after its check
    /// finishes.
    /// </summary>
    private void StartTimer()
    {
      var timer = new Timer
      {
        // set 300ms intervall
        AutoReset = false,
        Interval = 3 * 100,
        Enabled = true
      };
      timer.Elapsed += Changed;
      timer.Start();
    }

    private void Changed(object sender, System.Timers.ElapsedEventArgs e)
    {
      try
      {
        CheckForZoomToFit();
      }
      catch (Exception)
      {
        // A failed check does not end polling; the timer is re-armed below.
      }
      // After StopListening, a tick that is already pending still runs one check before the chain
      // stops.
      if (!_isActive)
      {
        return;
      }

      StartTimer();
    }

    private void CheckForZoomToFit()
    {
      var now = DateTime.Now;
      var timeSpan = now - _lastDateTime;
      // Skips a check that comes less than 300 ms after the previous accepted one.
      if (timeSpan.TotalMilliseconds < 300)
      {
        return;
      }

      _lastDateTime = now;

      // Returning here leaves _lastLength unchanged, so journal text appended while the cursor is
      // outside the view is still read once the cursor is back inside.
      if (!IsCursorInsideRectangle(System.Windows.Forms.Cursor.Position, _uiView.GetWindowRectangle()))
      {
        return;
      }

      using (var file = new FileStream(_journalFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      {
        var newLength = file.Length;
        if (newLength == _lastLength)
        {
          return;
        }

        file.Seek(_lastLength, SeekOrigin.Begin);
        // The stored length moves to the new end before reading, so each appended block is scanned
        // once.
        _lastLength = newLength;

        using (var reader = new StreamReader(file, Encoding.Default))
        {
          var journalFileNewLines = reader.ReadToEnd();
          var lines = journalFileNewLines.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

          // Only the first matching line in the new block is acted on; any later matches in the
          // same block are ignored.
          var zoomToFitInstance = lines.Select(GetZoomToFitInstance).FirstOrDefault(x => x != null);
          if (zoomToFitInstance == null)
          {
            return;
          }

          // When the case supplies no view direction, the negated direction of the current view is
          // used.
          var viewDirection = zoomToFitInstance.ViewDirection ?? _view.ViewDirection.Negate();
          var rightDirection = zoomToFitInstance.RightDirection ?? CalculateRightDirection(zoomToFitInstance);

          var type = zoomToFitInstance.Type;
          if (!type.Equals(ZoomToFitCase.ZoomToFit))
          {
            Thread.Sleep(500);
          }

          ActiveViewZoomToFit?.Invoke(viewDirection, rightDirection);

          // In the pick-line state of the two line-adding topo modes with topo-solid selection,
          // the pending action is cleared and Esc is sent; in every other state Shift is held for
          // 100 ms.
          if (_currentState.PostAction.Equals(PostAction.PickLineAddTopo) &&
              _currentState.MainMode is MainMode.ManualAddingLineTopo or MainMode.PolylineAddTopo &&
              _currentState.SelectionMode.Equals(SelectionMode.TopoSolidSelectionMode))
          {
            _currentState.PostAction = PostAction.None;
            _pressKey.Esc();
          }
          else
          {
            _pressKey.PushShift();
            Thread.Sleep(100);
            _pressKey.ReleaseShift();
          }

          return;
        }
      }
    }

    private ZoomToFitCaseInstance GetZoomToFitInstance(string line)
    {
      return _zoomToFitInstances.FirstOrDefault(x => line.Contains(x.Name));
    }

    /// <summary>
    /// The left, top and right edges are exclusive. With Left 100 and Right 500, X=100 is outside
    /// and X=101 inside.
    /// </summary>
    private bool IsCursorInsideRectangle(System.Drawing.Point position, Rectangle rectangle)
    {
      if (position.X <= rectangle.Left)
        return false;

      if (position.Y <= rectangle.Top)
        return false;

      if (position.X >= rectangle.Right)
        return false;

      return position.Y < rectangle.Bottom;
    }

    /// <summary>
    /// The plain ZoomToFit case keeps the current right direction. Other cases drop any axis
    /// parallel to the case's view direction and take the one closest in angle to the current right
    /// direction. With view direction BasisZ, both Z axes are dropped, and a current right of
    /// (1,0,0) selects BasisX at angle 0.
    /// </summary>
    private XYZ CalculateRightDirection(ZoomToFitCaseInstance zoomToFitInstance)
    {
      var type = zoomToFitInstance.Type;
      if (type.Equals(ZoomToFitCase.ZoomToFit))
      {
        return _view.RightDirection;
      }

      var bestDirections = _basicDirections
        .Where(x => x.CrossProduct(zoomToFitInstance.ViewDirection).GetLength() > 0.000001)
        .OrderBy(x => Math.Abs(x.AngleTo(_view.RightDirection)));

      return bestDirections.FirstOrDefault();
    }

    public void StopListening()
    {
      // Calling this before StartListening does nothing.
      if (_uiApp == null)
      {
        return;
      }

      _uiApp.ViewActivated -= OnViewActivated;
      _isActive = false;
    }
  }

  /// <summary>
  /// Holds one case's name, type and fixed directions, computed once so that each journal line is
  /// matched against stored values.
  /// </summary>
  internal class ZoomToFitCaseInstance
  {
    public string Name { get; }

    public XYZ ViewDirection { get; }

    public ZoomToFitCase Type { get; }

    public XYZ RightDirection { get; }

    public ZoomToFitCaseInstance(ZoomToFitCase zoomToFitCase)
    {
      Type = zoomToFitCase;
      Name = zoomToFitCase.GetName();
      RightDirection = zoomToFitCase.GetRightDirection();
      ViewDirection = zoomToFitCase.GetViewDirection();
    }
  }
}
