namespace ResultingSurfaceIoC; // 034, the surface tool's other version: its own classes, beside 177's in that namespace (other parts hold global classes of the same names)
using System.Collections.Generic;
using Autodesk.Revit.DB;

/// <inheritdoc />
internal sealed class ElementFilterer : IHighlightController
{
    #region Fields

    private readonly IElementResolver _elementResolver;
    private readonly IFaceSelector _faceSelector;
    private Document? _doc;
    /// <summary>
    /// Lookup of setters by element id, built per run and null until then.
    /// </summary>
    private Dictionary<ElementId, ISelectionModeSetter>? _settersById;
    private IList<ISelectionModeSetter>? _setters;
    /// <summary>
    /// The setter that is currently active, with at most one active at a time.
    /// </summary>
    private ISelectionModeSetter? _currentSetter;

    #endregion

    #region Constructors

    /// <inheritdoc />
    public ElementFilterer(IElementResolver elementResolver, IFaceSelector faceSelector)
    {
        // Resolving elements and selecting faces are delegated to injected services.
        _elementResolver = elementResolver;
        _faceSelector = faceSelector;
    }

    #endregion
}
