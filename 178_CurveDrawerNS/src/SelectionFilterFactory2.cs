namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names
internal sealed class SelectionFilterFactory2 : SelectionFilterFactory
{
    public Autodesk.Revit.UI.Selection.ISelectionFilter CreateReferenceFilter()
        {return new ReferenceSelectionFilter(this);}
    public PointSnapFilter CreatePointSnapFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.XYZ point, CurveDrawerNS.Misc.EnvCurveType curveType)
        {return new PointSnapFilter(uiApplication, point, curveType);}
    public CurveSelectionFilter5 CreateTwoPointCurveFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.XYZ startPoint, Autodesk.Revit.DB.XYZ endPoint, CurveDrawerNS.Misc.EnvCurveType curveType)
        {return new CurveSelectionFilter5(uiApplication, startPoint, endPoint, curveType);}
    public Autodesk.Revit.UI.Selection.ISelectionFilter CreateConnectedPointFilter(Autodesk.Revit.UI.UIApplication uiApplication)
        {return new CurveSelectionFilter2(uiApplication);}
    public TwoPointsDrawer CreateTwoPointsDrawer(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.XYZ startPoint, Autodesk.Revit.DB.XYZ endPoint)
        {return new TwoPointsDrawer(uiApplication, startPoint, endPoint);}
    public GeomDestroyer CreateGeomDestroyer(Autodesk.Revit.UI.UIApplication uiApplication, CurveDrawerNS.Misc.EnvCurveType curveType)
        {return new GeomDestroyer(uiApplication, curveType);}
    public DimensionDestroying CreateDimensionDestroying(Autodesk.Revit.UI.UIApplication uiApplication)
        {return new DimensionDestroying(uiApplication);}
    public Autodesk.Revit.UI.Selection.ISelectionFilter CreateNoOpFilter()
        {return new CurveSelectionFilter4();}
    public LineSelectionFilter CreateRangeFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.Line firstLine, Autodesk.Revit.DB.Line secondLine)
        {return new LineSelectionFilter(uiApplication, firstLine, secondLine);}
    public Autodesk.Revit.UI.Selection.ISelectionFilter CreateLineSelectionFilter()
        {return new CurveSelectionFilter3();}
    public SketchSelectionFilter CreateSketchSelectionFilter(Autodesk.Revit.UI.UIApplication uiApplication)
        {return new SketchSelectionFilter(uiApplication);}
    public DimensionDrawer CreateDimensionDrawer(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.XYZ point, Autodesk.Revit.DB.Reference reference)
        {return new DimensionDrawer(uiApplication, point, reference);}
    public ExceptionHandler CreateExceptionHandler()
        {return new ExceptionHandler();}
    public CurveSelectionFilter6 CreateReferenceCurveFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.Reference reference, bool flag)
        {return new CurveSelectionFilter6(uiApplication, reference, flag);}
    public Autodesk.Revit.UI.Selection.ISelectionFilter CreateElementFilter(Autodesk.Revit.UI.UIApplication uiApplication, bool flag)
        {return new CurveSelectionFilter7(uiApplication, flag);}
    public ElementSelectionFilter CreateElementSelectionFilter(Autodesk.Revit.UI.UIApplication uiApplication, System.Func<Autodesk.Revit.DB.Element, bool> predicate, bool flag)
        {return new ElementSelectionFilter(uiApplication, this, predicate, flag);}
    public bool IsSupportedReference(Autodesk.Revit.DB.Document document, Autodesk.Revit.DB.Reference reference, Autodesk.Revit.DB.View view)
        {
            var stableRepresentation = reference.ConvertToStableRepresentation(document);
            var isUnsupported = !IsSupportedRepresentation(stableRepresentation);
            if (isUnsupported)
            {
                return false;
            }
            var element = document.GetElement(reference);
            var propertyLine = element as Autodesk.Revit.DB.PropertyLine;
            if (propertyLine != null)
                {return true;}
            var linkInstance = element as Autodesk.Revit.DB.RevitLinkInstance;
            if (linkInstance != null)
            {
                var linkReference = reference.CreateReferenceInLink();
                var linkDocument = linkInstance.GetLinkDocument();
                return IsSupportedReference(linkDocument, linkReference, view);
            }
            var geometryObject = element.GetGeometryObjectFromReference(reference);
            var alignmentTools = AlignmentToolsController.Instance;
            if (alignmentTools != null && alignmentTools.CurrentPlugin.Equals(CurveDrawerNS.Misc.Plugin.AlignmentTools))
            {
                if (geometryObject == null)
                    {return false;}
                if (geometryObject is Autodesk.Revit.DB.Line)
                    {return true;}
                var edge = geometryObject as Autodesk.Revit.DB.Edge;
                if (edge != null)
                {
                    var edgeCurve = edge.AsCurve();
                    var edgeLine = edgeCurve as Autodesk.Revit.DB.Line;
                    return edgeLine != null;
                }
                return false;
            }
            var curve = geometryObject as Autodesk.Revit.DB.Curve;
            var curveEdge = geometryObject as Autodesk.Revit.DB.Edge;
            var polyLine = geometryObject as Autodesk.Revit.DB.PolyLine;
            var isEdgeOnFace = IsFaceEdgeOnInView(geometryObject, view);
            return curve != null || curveEdge != null || polyLine != null || isEdgeOnFace;
        }
    private bool IsSupportedRepresentation(string stableRepresentation)
    {
        var isSupported = stableRepresentation.EndsWith(StringCache.cwc(1629213686)) || stableRepresentation.EndsWith(StringCache.cwc(1629213691));
        return isSupported;
    }
    public Autodesk.Revit.UI.Selection.ISelectionFilter CreateCurveFilter(Autodesk.Revit.UI.UIApplication uiApplication, Autodesk.Revit.DB.Curve curve)
        {return new CurveSelectionFilter(uiApplication, curve, this);}
    private bool IsFaceEdgeOnInView(Autodesk.Revit.DB.GeometryObject geometryObject, Autodesk.Revit.DB.View view)
    {
        var face = geometryObject as Autodesk.Revit.DB.PlanarFace;
        if (face == null)
            {return false;}
        var isEdgeOn = System.Math.Abs(view.ViewDirection.DotProduct(face.FaceNormal)) < 1e-05;
        return isEdgeOn;
    }
}
