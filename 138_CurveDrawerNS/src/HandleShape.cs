/*
 * Builds a shape with two linear annotations created against Revit's main window, one for each
 * end, each with its first and last index set to zero. Both go into the inherited element
 * collection, so GetShapeElements includes them. Unlike DimensionShape, this shape sets no pick
 * results and adds no billboards or helper lines.
 */
using Autodesk.Revit.UI;

internal sealed class HandleShape : CurveShapeBase
    {
        private readonly RadialAnnotation _startAnnotation;
        private readonly RadialAnnotation _endAnnotation;

        public HandleShape(UIApplication uiApplication) : base(uiApplication)
        {
            _startAnnotation = lineFactory.Create(ProbeShape.Linear, uiApplication.MainWindowHandle);
            (_startAnnotation as NativeLineHandle).FirstIndex = 0;
            (_startAnnotation as NativeLineHandle).LastIndex = 0;

            _endAnnotation = lineFactory.Create(ProbeShape.Linear, uiApplication.MainWindowHandle);
            (_endAnnotation as NativeLineHandle).FirstIndex = 0;
            (_endAnnotation as NativeLineHandle).LastIndex = 0;

            shapeManager.Add(_startAnnotation);
            shapeManager.Add(_endAnnotation);
        }
    }
