/*
 * Builds a dimension-style shape on top of CurveShapeBase. The constructor adds two helper lines
 * to the scene and to geometryModels, creates start and end linear annotations in the element
 * collection, and adds six billboard markers for the start, end, dimension and offset endpoints.
 * It then registers the inherited dimension line on the dimension layer. GetShapeElements in the
 * base class walks geometryModels, the element collection and the billboards, so everything
 * created here ends up in the shape group.
 */
using Autodesk.Revit.UI;
using HelixToolkit.Wpf.SharpDX;

internal sealed class DimensionShape : CurveShapeBase
    {
        private readonly RadialAnnotation _startAnnotation;
        private readonly RadialAnnotation _endAnnotation;
        private readonly LineGeometryModel3D _extensionLine;
        private readonly LineGeometryModel3D _guideLine;
        private readonly BillboardController _startMarker;
        private readonly BillboardController _endMarker;
        private readonly BillboardController _dimensionStartMarker;
        private readonly BillboardController _dimensionEndMarker;
        private readonly BillboardController _offsetStartMarker;
        private readonly BillboardController _offsetEndMarker;

        public DimensionShape(UIApplication uiApplication) : base(uiApplication)
        {
            // The main line takes depth bias 1 and the extension line takes 10, so the two are
            // offset differently in depth. The guide line keeps its default.
            curveLine.DepthBias = 1;

            _extensionLine = new LineGeometryModel3D();
            sceneRenderer.Register(_extensionLine, SceneLayers.AdditionalGeometry);
            geometryModels.Add(_extensionLine);
            _extensionLine.DepthBias = 10;
            // The extension line ignores hit tests and drops, so it never takes picks meant for
            // the handles.
            _extensionLine.IsHitTestVisible = false;
            _extensionLine.AllowDrop = false;

            _guideLine = new LineGeometryModel3D();
            sceneRenderer.Register(_guideLine, SceneLayers.AdditionalGeometry);
            geometryModels.Add(_guideLine);
            _guideLine.IsHitTestVisible = false;
            _guideLine.AllowDrop = false;

            // The factory must return a NativeLineHandle here, since the result of the as-cast is
            // used directly and any other type throws on the index writes.
            _startAnnotation = lineFactory.Create(ProbeShape.Linear, uiApplication.MainWindowHandle);
            // This tags the annotation as the start-point pick. The end annotation below gets
            // EndPoint.
            _startAnnotation.SetPickResult(PickResult.StartPoint);
            (_startAnnotation as NativeLineHandle).LastIndex = 0;
            (_startAnnotation as NativeLineHandle).FirstIndex = 0;
            shapeManager.Add(_startAnnotation);

            _endAnnotation = lineFactory.Create(ProbeShape.Linear, uiApplication.MainWindowHandle);
            _endAnnotation.SetPickResult(PickResult.EndPoint);
            (_endAnnotation as NativeLineHandle).LastIndex = 0;
            (_endAnnotation as NativeLineHandle).FirstIndex = 0;
            shapeManager.Add(_endAnnotation);

            _startMarker = new BillboardController(EndpointKind.Start);
            _endMarker = new BillboardController(EndpointKind.End);
            _dimensionStartMarker = new BillboardController(EndpointKind.DimensionStart);
            _dimensionEndMarker = new BillboardController(EndpointKind.DimensionEnd);
            _offsetStartMarker = new BillboardController(EndpointKind.OffsetStart);
            _offsetEndMarker = new BillboardController(EndpointKind.OffsetEnd);

            // Each of the six markers goes into the same billboard collection, which
            // GetShapeElements later walks.
            GetBillboards().Add(_startMarker);
            GetBillboards().Add(_endMarker);
            GetBillboards().Add(_dimensionStartMarker);
            GetBillboards().Add(_dimensionEndMarker);
            GetBillboards().Add(_offsetStartMarker);
            GetBillboards().Add(_offsetEndMarker);

            // The dimension line goes on the Dimension layer, while the two helper lines use
            // AdditionalGeometry.
            sceneRenderer.Register(dimensionLine, SceneLayers.Dimension);
        }
    }
