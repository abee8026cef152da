/*
 * Holds the collaborators and per-key state of a curve source. The constructor only copies its
 * seven services into readonly fields and sets nothing else. Every mutable field therefore starts
 * at its default: null for the dictionaries, lists, references and callbacks, zero for the offset
 * and index, and false for the flags. Code using this class has to assign these fields before
 * relying on them.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

#endregion

internal sealed class CurveAligner : CurveSource
{
   private readonly CurveLoopBase _curveLoop;
   private readonly CurveProvider2 _curveProvider2;
   private readonly CurveSettingsStore _curveSettingsStore;
   private readonly ICurveChainFinder _chainFinder;
   private readonly CurveElementChecker _curveElementChecker;
   private readonly CurveProvider _curveProvider;
   private readonly IGeometryIndex _geometryIndex;
   /// <summary>
   /// String-keyed original curve lists, kept beside _alignedCurves and _pairEnumerators under
   /// matching keys; all three start null.
   /// </summary>
   private Dictionary<string, IList<Curve>> _originalCurves;
   private Dictionary<string, IList<Curve>> _alignedCurves;
   private Dictionary<string, CurvePairEnumerator> _pairEnumerators;
   private UIApplication _uiApplication;
   private Document _document;
   private double _offset;
   private Reference _reference;
   private CurvePairEnumerator _currentEnumerator;
   private IList<Curve> _selectedCurves;
   private bool _isFlipped;
   private IList<Curve> _previewCurves;
   private bool _isAligned;
   private int _index;
   private IList<Curve> _resultCurves;
   /// <summary>
   /// Both callbacks start null, so invoking either one directly before it is assigned throws
   /// NullReferenceException.
   /// </summary>
   private Action<IList<Curve>> _onCurvesChanged;
   private Action<IList<Curve>, double?> _showCurve;

   public CurveAligner( CurveLoopBase curveLoop,
                        CurveProvider2 curveProvider2,
                        CurveSettingsStore curveSettingsStore,
                        ICurveChainFinder chainFinder,
                        CurveElementChecker curveElementChecker,
                        CurveProvider curveProvider,
                        IGeometryIndex geometryIndex )
   {
      _curveLoop = curveLoop;
      _curveProvider2 = curveProvider2;
      _curveSettingsStore = curveSettingsStore;
      _chainFinder = chainFinder;
      _curveElementChecker = curveElementChecker;
      _curveProvider = curveProvider;
      _geometryIndex = geometryIndex;
   }
}
