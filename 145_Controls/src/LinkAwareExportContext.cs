using System;
using System.Collections.Generic;
using System.Windows;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names
/// <summary>
/// Geometry is keyed by CGAL points and triangles, so entries are shared only for values that
/// compare equal; vertex and line positions are kept in separate maps so triangle and line buffers
/// can be indexed independently.
/// </summary>
internal sealed class ColorAnalysisDrawer{private System.Collections.Generic.IList<PointSample> pointSamples;private readonly System.Collections.Generic.Dictionary<PointRole, System.Boolean> roleVisibility;private readonly System.Collections.Generic.Dictionary<PointRole, System.Boolean> roleStates;private ColorAnalyseCommonSchemas.Misc.AnalysType analysisType;private System.Boolean isVisible;private System.Boolean isDirty;private System.Collections.Generic.Dictionary<Autodesk.Revit.DB.ElementId, ViewCategoryColorizer> colorizers;private MeshProcessing.Entities.DirectContextVisualisatorNS.MultiCachedBuffer triangleBuffer;private MeshProcessing.Entities.DirectContextVisualisatorNS.MultiCachedBuffer lineBuffer;private readonly Autodesk.Revit.DB.Document document;private System.Boolean isInitialized;private readonly IRTreeIndexer rTreeIndexer;private readonly IInnerLineStyler innerLineStyler;private readonly ICurveMatcher curveMatcher;private System.Action<System.Collections.Generic.IList<Autodesk.Revit.DB.XYZ>> pointsChanged;private readonly System.Collections.Generic.Dictionary<CGALDotNetGeometry.Numerics.Point2d, Autodesk.Revit.DB.DirectContext3D.VertexPosition> vertexPositions;private readonly System.Collections.Generic.Dictionary<CGALDotNetGeometry.Numerics.Point2d, Autodesk.Revit.DB.DirectContext3D.VertexPosition> lineVertexPositions;private System.Collections.Generic.Dictionary<CGALDotNetGeometry.Numerics.Point2d, System.Int32> vertexIndices;private readonly System.Collections.Generic.Dictionary<CGALDotNetGeometry.Shapes.Triangle2d, Autodesk.Revit.DB.DirectContext3D.IndexTriangle> indexTriangles;private readonly System.Collections.Generic.Dictionary<CGALDotNetGeometry.Shapes.Triangle3d, TriangleSegmentSplitter> segmentSplitters;private readonly System.Collections.Generic.Dictionary<EdgeKey, Autodesk.Revit.DB.DirectContext3D.IndexLine> indexLines;private readonly System.Collections.Generic.Dictionary<ColorAnalyseCommonSchemas.Misc.AnalysType, ColorAnalyseCommonSchemas.Entities.RevitWindowsNS.AnalysWindowNS.MVVM.ViewModel.EnvRangeSchema> rangeSchemas;private readonly System.Collections.Generic.Dictionary<CGALDotNetGeometry.Shapes.Triangle3d, TriangleMeshBuilder> meshBuilders;private readonly System.Collections.Generic.Dictionary<CGALDotNetGeometry.Shapes.Triangle3d, TriangleGraphics> triangleGraphics;private readonly System.Collections.Generic.Dictionary<CGALDotNetGeometry.Shapes.Triangle3d, (System.Collections.Generic.IList<CGALDotNetGeometry.Shapes.Triangle3d>, System.Collections.Generic.IList<CGALDotNetGeometry.Shapes.Triangle3d>)> splitTriangles;private System.Collections.Generic.IList<MeshProcessing.Entities.DirectContextVisualisatorNS.VisualisationData> triangleData;private System.Collections.Generic.IList<MeshProcessing.Entities.DirectContextVisualisatorNS.VisualisationData> lineData;private System.Collections.Generic.IList<(Autodesk.Revit.DB.BuiltInCategory, System.Collections.Generic.IList<MeshProcessing.Entities.DirectContextVisualisatorNS.VisualisationData>)> categoryData;private Autodesk.Revit.DB.ElementId activeElementId;private Autodesk.Revit.DB.ElementId activeViewId;private System.Collections.Generic.IList<Autodesk.Revit.DB.Curve> curves;}
/** Export context that tracks linked content and reports the graphics styles of curves. */
internal abstract partial class LinkAwareExportContext:Autodesk.Revit.DB.IExportContextBase,Autodesk.Revit.DB.IExportContext {private readonly Autodesk.Revit.DB.ElementFilter filter;private readonly Autodesk.Revit.DB.Document document;private System.Boolean isInLink;private Autodesk.Revit.DB.RevitLinkInstance linkInstance;private System.Collections.Generic.IList<(Autodesk.Revit.DB.Reference Curve, System.Collections.Generic.IList<Autodesk.Revit.DB.Reference> Components)> curveReferences;protected LinkAwareExportContext(Autodesk.Revit.DB.Document sourceDocument, Autodesk.Revit.DB.ElementFilter elementFilter) {this.document=sourceDocument;this.filter=elementFilter;
            // The instance starts outside any link; OnLinkBegin and OnLinkEnd toggle this flag.
            this.isInLink=false;}/** Called before the rendering process initiates. */
                /// <summary>
                /// The reference list is recreated on every Start, so results from an earlier
                /// export run are discarded.
                /// </summary>
                public Boolean Start(){this.curveReferences=new System.Collections.Generic.List<(Autodesk.Revit.DB.Reference Curve, System.Collections.Generic.IList<Autodesk.Revit.DB.Reference> Components)>();
                            return true;}/** Executed after processing. */
                public void Finish(){}/** Always false. */
                /// <summary>
                /// Returning false means the export can never be cancelled through this context.
                /// </summary>
                public Boolean IsCanceled()=>false;
/** Executed at the start of entering the view. */
public Autodesk.Revit.DB.RenderNodeAction OnViewBegin(Autodesk.Revit.DB.ViewNode node) =>Autodesk.Revit.DB.RenderNodeAction.Proceed;/** Executed at the end of exiting the view. */
                public void OnViewEnd(Autodesk.Revit.DB.ElementId elementId){}/** Processes the beginning of an element in the rendering context. */
                /// <summary>
                /// Whether an element is walked or skipped is left to ProcessElement, which lets
                /// derived classes decide per element.
                /// </summary>
                public Autodesk.Revit.DB.RenderNodeAction OnElementBegin(Autodesk.Revit.DB.ElementId elementId) =>this.ProcessElement(elementId);/** Processes the end of an element in the rendering context. */
                public void OnElementEnd(Autodesk.Revit.DB.ElementId elementId){}
/** Executed at the start of entering the instance. */
public Autodesk.Revit.DB.RenderNodeAction OnInstanceBegin(Autodesk.Revit.DB.InstanceNode node) =>Autodesk.Revit.DB.RenderNodeAction.Proceed;/** Processes the end of an instance in the rendering context. */
                public void OnInstanceEnd(Autodesk.Revit.DB.InstanceNode node){}/** Handles the beginning of linked element processing. */
                /// <summary>
                /// A single flag is used, so nested links are not tracked separately: ending an
                /// inner link clears the flag for the outer one too.
                /// </summary>
                public Autodesk.Revit.DB.RenderNodeAction OnLinkBegin(Autodesk.Revit.DB.LinkNode node) {this.isInLink=true;
                            return Autodesk.Revit.DB.RenderNodeAction.Proceed;}/** Processes the end of a linked element sequence. */
                public void OnLinkEnd(Autodesk.Revit.DB.LinkNode node){this.isInLink=false;}
/** Executed at the start of entering the element face. */
public Autodesk.Revit.DB.RenderNodeAction OnFaceBegin(Autodesk.Revit.DB.FaceNode node) =>Autodesk.Revit.DB.RenderNodeAction.Proceed;/** Executed after face processing is complete. */
                public void OnFaceEnd(Autodesk.Revit.DB.FaceNode node){}
/** Executed for RPC content. */
public void OnRPC(Autodesk.Revit.DB.RPCNode node){}
/** Executed for lights. */
public void OnLight(Autodesk.Revit.DB.LightNode node){}
/** Processes material properties during rendering. */
public void OnMaterial(Autodesk.Revit.DB.MaterialNode node){}
/** Executed for polygon meshes (three-dimensional shapes). */
public void OnPolymesh(Autodesk.Revit.DB.PolymeshTopology node){}
/** Executed for one three-dimensional curve. */
                public Autodesk.Revit.DB.RenderNodeAction OnCurve(Autodesk.Revit.DB.CurveNode node) {var styleId=((Autodesk.Revit.DB.GeometryObject)node.GetCurve().Clone()).GraphicsStyleId;this.RegisterGraphicsStyle(styleId);
                    return Autodesk.Revit.DB.RenderNodeAction.Proceed;}
                /** Executed for a polyline. */
            public Autodesk.Revit.DB.RenderNodeAction OnPolyline(Autodesk.Revit.DB.PolylineNode node) {var polyline=node.GetPolyline().Clone();this.RegisterGraphicsStyle(((Autodesk.Revit.DB.GeometryObject)polyline).GraphicsStyleId);
                return Autodesk.Revit.DB.RenderNodeAction.Proceed;}/** Executed for line segments. */
                /// <summary>
                /// Segment callbacks do nothing, so curve styles come only from OnCurve and
                /// OnPolyline.
                /// </summary>
                public void OnLineSegment(Autodesk.Revit.DB.LineSegment segment){}/** Executed for polyline segments. */
                public void OnPolylineSegments(Autodesk.Revit.DB.PolylineSegments segments){}
/** Executed for the 3D text character. */
public void OnText(Autodesk.Revit.DB.TextNode node){}}
