/// <summary>
/// A sealed SelectionHandlerBase subclass whose only state is the ElementCache passed to its
/// constructor.
/// </summary>
internal sealed class CurveSelectionTool2 : SelectionHandlerBase
    {
        private readonly ElementCache _elementCache;

        public CurveSelectionTool2(ElementCache elementCache)
        {
            _elementCache = elementCache;
        }
    }
