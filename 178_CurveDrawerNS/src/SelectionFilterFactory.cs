namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

/// <summary>
/// Creates the pick filters and the pick helpers of the drawing tools (SelectionFilterFactory2).
/// </summary>
internal interface SelectionFilterFactory
{
    Autodesk.Revit.UI.Selection.ISelectionFilter CreateReferenceFilter();

    PointSnapFilter CreatePointSnapFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.XYZ point, CurveDrawerNS.Misc.EnvCurveType curveType);

    CurveSelectionFilter5 CreateTwoPointCurveFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.XYZ startPoint, Autodesk.Revit.DB.XYZ endPoint, CurveDrawerNS.Misc.EnvCurveType curveType);

    Autodesk.Revit.UI.Selection.ISelectionFilter CreateConnectedPointFilter(Autodesk.Revit.UI.UIApplication uiApplication);

    TwoPointsDrawer CreateTwoPointsDrawer(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.XYZ startPoint, Autodesk.Revit.DB.XYZ endPoint);

    GeomDestroyer CreateGeomDestroyer(Autodesk.Revit.UI.UIApplication uiApplication, CurveDrawerNS.Misc.EnvCurveType curveType);

    DimensionDestroying CreateDimensionDestroying(Autodesk.Revit.UI.UIApplication uiApplication);

    Autodesk.Revit.UI.Selection.ISelectionFilter CreateNoOpFilter();

    LineSelectionFilter CreateRangeFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.Line firstLine, Autodesk.Revit.DB.Line secondLine);

    Autodesk.Revit.UI.Selection.ISelectionFilter CreateLineSelectionFilter();

    SketchSelectionFilter CreateSketchSelectionFilter(Autodesk.Revit.UI.UIApplication uiApplication);

    DimensionDrawer CreateDimensionDrawer(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.XYZ point, Autodesk.Revit.DB.Reference reference);

    ExceptionHandler CreateExceptionHandler();

    CurveSelectionFilter6 CreateReferenceCurveFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.Reference reference, bool flag);

    Autodesk.Revit.UI.Selection.ISelectionFilter CreateElementFilter(Autodesk.Revit.UI.UIApplication uiApplication, bool flag);

    ElementSelectionFilter CreateElementSelectionFilter(Autodesk.Revit.UI.UIApplication uiApplication, System.Func<Autodesk.Revit.DB.Element, bool> predicate, bool flag);

    bool IsSupportedReference(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.View view);

    Autodesk.Revit.UI.Selection.ISelectionFilter CreateCurveFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.Curve curve);
}
