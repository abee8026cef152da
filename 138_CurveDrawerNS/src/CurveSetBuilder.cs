/*
 * Declares a CommandBase subclass that holds the Revit application, document and UI document, a
 * solver, a view navigator, and curve lists keyed by string.
 */
using System.Collections.Generic;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;

internal sealed class CurveSetBuilder : CommandBase
    {
        private UIApplication _uiapp;
        private Document _doc;
        private Dictionary<string, IList<Curve>> _settings;
        private UIDocument _uidoc;
        private SolverBase _solver;
        private ViewNavigatorBase _viewNavigator;
    }
