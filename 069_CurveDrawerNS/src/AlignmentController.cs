/*
 * Sets up an alignment session for the current Revit document. The constructor gets the curve
 * provider and the main window view model from the selection provider. It takes the document from
 * that view model's alignment tools and wraps it in a UIDocument. Only the AlignmentTools plugin
 * gets the two coloured preview tools; for any other plugin value both previews stay null. Each
 * new controller replaces the one in the static instance field, while the static cache is shared
 * by every controller.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CurveDrawerNS.Entities.CurveElementManagerNS;
using CurveDrawerNS.Misc;
using Color = System.Windows.Media.Color;

#endregion

internal sealed class AlignmentController
{
   private Document _document;
   private UIDocument _uiDocument;
   private CurveDrawerSelectionProvider _selectionProvider;
   private CurveProvider _curveProvider;
   private MainWindowViewModel _mainWindowViewModel;
   private Plane _basePlane;
   private static AlignmentCache _cache;
   private PreviewTool _firstPreview;
   private PreviewTool _secondPreview;
   private CurveStyleInfo _curveStyle;
   public static AlignmentController instance;
   private CurveSegment _currentSegment;
   private CurveSequenceData _currentSequence;
   private Stopwatch _stopwatch;
   private System.Timers.Timer _timer;
   private bool _isBusy;
   private bool _isDirty;
   private bool _isClosed;
   private List<CurveSequenceData> _sequences = new List<CurveSequenceData>();
   private nint _windowHandle = IntPtr.Zero;
   private double _tolerance = 0.001;
   private IList<EnvCurveElement> _elements = new List<EnvCurveElement>();
   private List<CurveFittingData> _fittingData = new List<CurveFittingData>();
   public Plugin plugin = Plugin.AlignmentTools;
   private double _interval = 200d;
   private readonly object _lock = new object();

   public AlignmentController( Plugin plugin, CurveDrawerSelectionProvider selectionProvider )
   {
      this.plugin = plugin;
      _selectionProvider = selectionProvider;
      // Null-conditional calls mean a null selection provider leaves the curve provider and view
      // model null here instead of throwing.
      _curveProvider = _selectionProvider?.GetCurveProvider();
      // Plugin.Ultimate is passed whatever plugin this controller was given, and the direct cast
      // throws InvalidCastException if Create returns a non-null object of another type.
      _mainWindowViewModel = (MainWindowViewModel)selectionProvider?.GetViewModelProvider()?.Create(null, Plugin.Ultimate);
      _document = _mainWindowViewModel?.AlignmentToolsViewModel?.Document;
      _uiDocument = new UIDocument(_document);
      _curveStyle = new CurveStyleInfo();

      if (this.plugin == Plugin.AlignmentTools)
      {
         _firstPreview = new PreviewTool(_uiDocument.Application);
         // Opaque blue (A 255, R 0, G 0, B 255) for the first preview.
         _firstPreview?.SetColor(new Color { A = 255, R = 0, G = 0, B = 255 });
         _secondPreview = new PreviewTool(_uiDocument.Application);
         // Opaque magenta (R 255, B 255), which keeps the second preview distinct from the first
         // one's blue.
         _secondPreview?.SetColor(new Color { A = 255, R = 255, G = 0, B = 255 });
      }

      // Assigned last, so the static reference only ever points at a controller whose constructor
      // has finished.
      instance = this;
   }
}
