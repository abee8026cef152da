/*
 * Processes a document for LandXML export through the injected writer and localizer, keeping
 * per-run state: the document, coordinate basis, display unit, names that failed and the count
 * exported.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Converters;

internal sealed class LandXmlDocumentProcessor : IDocumentProcessor
{
    private readonly ILocalizer _localizer;
    private readonly ILandXmlWriter _landXmlWriter;
    private Document _document;
    private ProjectScope _coordinateType;
    private DisplayUnit _displayUnit;
    private IList<string> _failedNames;
    private int _exportedCount;

    public LandXmlDocumentProcessor(ILocalizer localizer, ILandXmlWriter landXmlWriter)
    {
        _localizer = localizer;
        _landXmlWriter = landXmlWriter;
    }
}
