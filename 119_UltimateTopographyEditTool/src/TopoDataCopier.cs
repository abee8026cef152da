/*
 * Copies topography tool data from a prototype element to a new one. SubstituteData returns early
 * unless both elements are valid, reads the Revit version, and then, when CopyTopoToolsStorages is
 * set, copies points, lines with their creases, and curve sets. After that, storage moving and
 * general data copying go to the injected IDataCopier3 whatever that flag says. Surface and edge
 * points are re-expressed for the new element by leaving the prototype's transformer frame and
 * entering the new element's.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using UltimateTopographyEditTool.Entities.DataCopierNS;
using UltimateTopographyEditTool.Entities.StoragesNS.CreaseInTopoElemStorageNS;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

internal sealed class TopoDataCopier : IDataCopier
{
    private readonly IDataCopier3 _dataCopier;
    private readonly ITopographyPointSource _pointSource;
    private readonly IElementParameterAccessor _parameterAccessor;
    private readonly IParameterReader _parameterReader;
    private readonly ILineWriter _lineWriter;
    private readonly ICurveSetStore _curveSetStore;
    private readonly IAdditionalCreasesStorage _additionalCreasesStorage;
    private IList<BuiltInParameter> _warningBuildInParameters;
    
    public TopoDataCopier(IDataCopier3 dataCopier, 
        ITopographyPointSource pointSource, IElementParameterAccessor parameterAccessor, 
        IParameterReader parameterReader, ILineWriter lineWriter, 
        ICurveSetStore curveSetStore, IAdditionalCreasesStorage additionalCreasesStorage)
    {
        _dataCopier = dataCopier;
        _pointSource = pointSource;
        _parameterAccessor = parameterAccessor;
        _parameterReader = parameterReader;
        _lineWriter = lineWriter;
        _curveSetStore = curveSetStore;
        _additionalCreasesStorage = additionalCreasesStorage;
        _warningBuildInParameters = new List<BuiltInParameter>();
    }

    public void SubstituteData(UIApplication uiapp, Element prototype, Element newElement, CopySettings copySettings)
    {
        if (!AreElementsNotNull(prototype, newElement))
        {
            return;
        }
        // The version number string is parsed as an integer; when parsing fails it stays null, and
        // the null is passed on to every loader and saver.
        var revitVersion = GetRevitVersionFromDocument(uiapp);
        SubstituteData(prototype, newElement, copySettings, revitVersion);
        // Runs after substitution, so the prototype's tool data has been read before the delegate
        // moves storages and copies data.
        MoveStorages(prototype, copySettings);
        CopyData(prototype, newElement, copySettings, revitVersion);
    }

    private int? GetRevitVersionFromDocument(UIApplication uiApp)
    {
        if (!int.TryParse(uiApp.Application.VersionNumber, out var intVersion))
        {
            return null;
        }

        return intVersion;
    }

    public void SetCopiedParameters(IList<BuiltInParameter> parameters)
    {
        _warningBuildInParameters = parameters;
    }

    private void SubstituteData(Element prototype, Element newElement, CopySettings copySettings,
        int? revitVersion)
    {
        if (!copySettings.CopyTopoToolsStorages)
        {
            return;
        }

        // The new element's transformer comes from the parameter reader, while the prototype's
        // comes from the parameter accessor.
        var transformer = _parameterReader.Load(newElement, revitVersion);
        SubstitutePoints(prototype, newElement, transformer, revitVersion);
        SubstituteLines(prototype, newElement);
        SubstituteCurves(prototype, newElement, transformer, revitVersion);
    }

    private void SubstituteCurves(Element prototype, Element newElement, IPointTransformer2 transformer, int? revitVersion)
    {
        if (!_curveSetStore.IsValidElement(prototype))
        {
            return;
        }

        // Both transformers are cast with `as`, so a transformer of another type reaches the curve
        // store as null.
        var prototypeTransformer = _parameterAccessor.Load(prototype, revitVersion);
        var prototypeCurves = _curveSetStore.Load(prototype, prototypeTransformer as ThreePointFrame);
        _curveSetStore.Save(newElement, prototypeCurves, transformer as ThreePointFrame);
    }

    private void SubstituteLines(Element prototype, Element newElement)
    {
        if (!_lineWriter.HasLines(prototype))
        {
            return;
        }

        // Lines are copied without any coordinate transform, unlike points. Additional creases are
        // copied only when the prototype has lines.
        var prototypeLines = _lineWriter.ReadLines(prototype);
        _lineWriter.WriteLines(newElement, prototypeLines);
        var additionalCreases = _additionalCreasesStorage.GetAdditionalCreases(prototype);
        _additionalCreasesStorage.Save(newElement, additionalCreases);
    }

    /// <summary>
    /// Does nothing when the prototype has no transformer or no points. Surface and edge points are
    /// mapped out with the prototype's InverseTransformPoint and back in with the new
    /// TransformPoint. The GetPoints list is written unchanged, and the new transformer is saved
    /// only when points were copied.
    /// </summary>
    private void SubstitutePoints(Element prototype, Element newElement, IPointTransformer2 transformer, int? revitVersion)
    {
        var prototypeTransformer = _parameterAccessor.Load(prototype, revitVersion);
        if (prototypeTransformer == null)
        {
            return;
        }
        if (!_pointSource.HasPoints(prototype))
        {
            return;
        }

        var surfacePoints = _pointSource.GetSurfacePoints(prototype);
        var edgePoints = _pointSource.GetEdgePoints(prototype);
        var points = _pointSource.GetPoints(prototype);

        var newSurfacePoints = surfacePoints
            .Select(point => prototypeTransformer.InverseTransformPoint(point))
            .Select(point => transformer.TransformPoint(point))
            .ToList();
        var newEdgePoints = edgePoints
            .Select(point => prototypeTransformer.InverseTransformPoint(point))
            .Select(point => transformer.TransformPoint(point))
            .ToList();

        _pointSource.SetPoints(newElement, points, newSurfacePoints, newEdgePoints);
        SaveTransformer(newElement, transformer, revitVersion);
    }

    private void SaveTransformer(Element element, IPointTransformer2 transformer, int? revitVersion)
    {
        _parameterAccessor.Save(element, transformer, revitVersion);
    }

    private void CopyData(Element prototype, 
        Element newElement, 
        CopySettings copySettings, 
        int? revitVersion)
    {
        _dataCopier.CopyData(prototype, newElement, copySettings, revitVersion);
    }

    private void MoveStorages(Element prototype, CopySettings copySettings)
    {
        _dataCopier.MoveStorages(prototype, copySettings);
    }

    private bool AreElementsNotNull(Element prototype, Element newElement)
    {
        return IsValidElement(prototype) &&
            IsValidElement(newElement);
    }

    private bool IsValidElement(Element prototype)
    {
        // False for a null element or one whose IsValidObject is false, such as a deleted element.
        return prototype?.IsValidObject ?? false;
    }
}
