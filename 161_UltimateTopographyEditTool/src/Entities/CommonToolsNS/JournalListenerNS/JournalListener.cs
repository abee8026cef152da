/*
 * Watches Revit's recording journal for zoom-to-fit entries while the mouse is over the active
 * view. When it finds one, it raises an event with a view direction and a right direction, then
 * sends a keystroke. StartListening records the journal's current length and arms a one-shot
 * timer. Each tick runs CheckForZoomToFit and re-arms the timer until StopListening clears
 * _isActive. OnViewActivated keeps _uiDoc, _uiView and _view on the active view, which the check
 * uses for the cursor test and for fallback directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Common.EnumsNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.CurrentStateNS;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;
using Timer = System.Timers.Timer;
using View = Autodesk.Revit.DB.View;
using SelectionMode = UltimateTopographyEditTool.Common.EnumsNS.SelectionMode;
using UIApplication = Autodesk.Revit.UI.UIApplication;
using UIDocument = Autodesk.Revit.UI.UIDocument;
using UIView = Autodesk.Revit.UI.UIView;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS
{
    internal class JournalListener : IJournalListener
    {
        private readonly IPressKey _pressKey;
        private readonly ICurrentState _currentState;
        private string _journalFilename;
        /// <summary>
        /// Byte offset in the journal that has already been consumed; the next read starts here.
        /// </summary>
        private long _lastLength;
        private UIDocument _uiDoc;
        private const int IntervalInMs = 300;
        /// <summary>
        /// Time of the last check that passed the IntervalInMs throttle.
        /// </summary>
        private DateTime _lastDateTime;
        private UIView _uiView;
        private bool _isActive;
        private View _view;
        private readonly IList<ZoomToFitCaseInstance> _zoomToFitInstances;
        private UIApplication _uiApp;
        private readonly IList<XYZ> _basicDirections;

        public JournalListener(IPressKey pressKey, ICurrentState currentState)
        {
            // One instance per ZoomToFitCase value, in enum order; GetZoomToFitInstance tests
            // names in this order.
            _zoomToFitInstances = Enum.GetValues(typeof(ZoomToFitCase))
                .Cast<ZoomToFitCase>()
                .Select(s => new ZoomToFitCaseInstance(s))
                .ToList();
            // The six signed axis directions that CalculateRightDirection chooses from.
            _basicDirections = new List<XYZ>() {XYZ.BasisX, XYZ.BasisY, XYZ.BasisZ, XYZ.BasisX.Negate(), XYZ.BasisY.Negate(), XYZ.BasisZ.Negate()};

            _pressKey = pressKey;
            _currentState = currentState;
        }

        public void StartListening(UIApplication uiApplication)
        {
            _uiApp = uiApplication;
            _uiDoc = uiApplication.ActiveUIDocument;
            _lastDateTime = DateTime.Now;
            _journalFilename = uiApplication.Application.RecordingJournalFilename;
            uiApplication.ViewActivated += OnViewActivated;
            // Taking the length now means only entries written after listening starts are ever
            // read; FileShare.ReadWrite lets the open succeed while the file is held for writing.
            using var journalFileStream = new FileStream(_journalFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _lastLength = journalFileStream.Length;
            
            _uiView = GetUIView();
            StartTimer();
            _isActive = true;
            _view = _uiDoc.ActiveGraphicalView;
        }

        private UIView GetUIView()
        {
            return _uiDoc.GetOpenUIViews().FirstOrDefault(x => x.ViewId.Equals(_uiDoc.ActiveGraphicalView.Id));
        }

        private void OnViewActivated(object sender, Autodesk.Revit.UI.Events.ViewActivatedEventArgs e)
        {
            _uiDoc = _uiApp.ActiveUIDocument;
            _uiView = GetUIView();
            _view = e.CurrentActiveView;
        }
        
        private void StartTimer()
        {
            // AutoReset false makes each tick fire once, so Changed must re-arm through StartTimer
            // and ticks never overlap; Elapsed runs on a thread-pool thread.
            Timer timer = new Timer
            {
                AutoReset = false,
                Interval = 200,
                Enabled = true
            };
            timer.Elapsed += Changed;
            timer.Start();
        }

        private void Changed(object sender, ElapsedEventArgs e)
        {
            try
            {
                CheckForZoomToFit();
            }
            catch (Exception)
            {
                // A failed check does not end polling; the timer is re-armed below.
            }
            if (!_isActive)
            {
                return;
            }

            StartTimer();
        }

        private void CheckForZoomToFit()
        {
            var now = DateTime.Now;
            var sinceLastCheck = now - _lastDateTime;
            // Ticks come every 200 ms, but a check needs 300 ms since the last one, so ticks at
            // 200, 400, 600 and 800 ms run checks only at 400 and 800.
            if (sinceLastCheck.TotalMilliseconds < IntervalInMs)
            {
                return;
            }

            // The timestamp updates before the cursor test, so a tick with the cursor outside
            // still counts toward the throttle.
            _lastDateTime = now;
            // With the cursor outside, _lastLength stays put, so entries written meanwhile are
            // read once the cursor returns.
            if (!IsCursorInsideRectangle(Cursor.Position, _uiView.GetWindowRectangle()))
            {
                return;
            }

            using var journalFileStream = new FileStream(_journalFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var currentLength = journalFileStream.Length;
            if (currentLength == _lastLength)
            {
                return;
            }

            // Only the appended bytes are read, and _lastLength advances whether or not a match is
            // found.
            journalFileStream.Seek(_lastLength, SeekOrigin.Begin);
            _lastLength = currentLength;
            using var sr = new StreamReader(journalFileStream, Encoding.Default);

            var lines = sr.ReadToEnd().Split(new[] {System.Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
            // The earliest matching line wins; later zoom entries in the same batch are dropped.
            var zoomToFitInstance = lines
                .Select(GetZoomToFitInstance)
                .FirstOrDefault(x => x != null);
            if (zoomToFitInstance == null)
            {
                return;
            }
            
            // Cases without their own direction use the reverse of the current view's direction.
            var direction = zoomToFitInstance.ViewDirection ?? _view.ViewDirection.Negate();
            var rightDirection = zoomToFitInstance.RightDirection ?? CalculateRightDirection(zoomToFitInstance);
            
            var zoomToFitCase = zoomToFitInstance.Type;
            if (!zoomToFitCase.Equals(ZoomToFitCase.Selection))
            {
                // Every case except Selection waits 70 ms before the event is raised.
                Thread.Sleep(70);
            }
                
            ActiveViewZoomToFit?.Invoke(direction, rightDirection);
            // With no post action pending, in SurfaceMDS or EditFormations mode with vertical-line
            // selection, Esc is sent and recorded as PressEsc instead of the Shift tap.
            if (_currentState.PostAction.Equals(PostAction.None)
                && (_currentState.MainMode.Equals(MainMode.SurfaceMDS)
                    || _currentState.MainMode.Equals(MainMode.EditFormations))
                && _currentState.SelectionMode.Equals(SelectionMode.ByVerticalLine))
            {
                _currentState.PostAction = PostAction.PressEsc;
                _pressKey.Esc();
                return;
            }

            // Otherwise Shift is pressed and released 5 ms apart.
            _pressKey.PushShift();
            Thread.Sleep(5);
            
            _pressKey.ReleaseShift();
        }

        private ZoomToFitCaseInstance GetZoomToFitInstance(string line)
        {
            // Substring match against each case name; returns null when no name appears in the
            // line.
            return _zoomToFitInstances.FirstOrDefault(x => line.Contains(x.Name));
        }

        /// <summary>
        /// Bounds are strict: a cursor exactly on any edge counts as outside.
        /// </summary>
        private bool IsCursorInsideRectangle(System.Drawing.Point position, Rectangle rectangle)
        {
            if (position.X <= rectangle.Left)
            {
                return false;
            }

            if (position.X >= rectangle.Right)
            {
                return false;
            }

            if (position.Y <= rectangle.Top)
            {
                return false;
            }

            return position.Y < rectangle.Bottom;
        }
        
        private XYZ CalculateRightDirection(ZoomToFitCaseInstance zoomToFitInstance)
        {
            if (zoomToFitInstance.Type.Equals(ZoomToFitCase.Selection))
            {
                return _view.RightDirection;
            }

            // Drops axes parallel to the case's view direction (cross product length under 1e-6),
            // then picks the axis at the smallest angle to the view's right direction. For
            // example, with a view direction of -Z and a view right of (1, 0.1, 0), ±Z are
            // excluded and +X wins.
            return _basicDirections
                .Where(x => x.CrossProduct(zoomToFitInstance.ViewDirection).GetLength() > 0.000001)
                .OrderBy(x => Math.Abs(x.AngleTo(_view.RightDirection)))
                .FirstOrDefault();
        }

        public void StopListening()
        {
            // Does nothing if StartListening was never called.
            if (_uiApp == null)
            {
                return;
            }

            _uiApp.ViewActivated -= OnViewActivated;
            // A tick already pending still runs one more check, then sees this flag and stops
            // re-arming.
            _isActive = false;
        }

        /// <summary>
        /// Raised on the timer's thread with the view direction and right direction to zoom with.
        /// </summary>
        public event Action<XYZ, XYZ> ActiveViewZoomToFit;
    }
}
