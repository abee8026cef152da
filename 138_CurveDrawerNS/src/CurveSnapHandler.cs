/// <summary>
/// A sealed CurvePicker subclass that holds a GeometryHelper and an ElementCache, both set in its
/// constructor and read-only after that.
/// </summary>
internal sealed class CurveSnapHandler : CurvePicker
    {
        private readonly GeometryHelper _geometryHelper;
        private readonly ElementCache _elementCache;

        public CurveSnapHandler(GeometryHelper geometryHelper, ElementCache elementCache)
        {
            _geometryHelper = geometryHelper;
            _elementCache = elementCache;
        }
    }
