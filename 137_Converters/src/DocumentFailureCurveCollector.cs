/*
 * Collects curves from elements named in one kind of commit failure. ConfigureFailureHandling must
 * run first: it stores the document, registers this object as the transaction's failure
 * preprocessor and clears earlier results. When a commit raises failures whose definition id is
 * listed, the curves of the failing elements are gathered, those failures are resolved and the
 * commit proceeds. If none match, commit continues unchanged and GetCollectedCurves returns an
 * empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

class DocumentFailureCurveCollector : ICurveCollector, IFailuresPreprocessor
{
    private Document _doc;
    private List<Curve> _curves;
    /// <summary>
    /// Only failures whose definition GUID is in this list are handled.
    /// </summary>
    private IList<Guid> _ids = new List<Guid> {new Guid("69a9e401-4e37-4994-9a17-346ecdb05ce3")};

    public FailureProcessingResult PreprocessFailures(FailuresAccessor a)
    {
        var messagesFailureMessageAccessors = a.GetFailureMessages().Where(IsReferenceFailure).ToList();
        if (!messagesFailureMessageAccessors.Any())
        {
            return FailureProcessingResult.Continue;
        }
        else
        {
            _curves = messagesFailureMessageAccessors.SelectMany(x => x.GetFailingElementIds()).SelectMany(GetCurves).ToList();
            // Resolving the matched failures is what lets ProceedWithCommit finish instead of
            // stopping on them.
            a.ResolveFailures(messagesFailureMessageAccessors);
            return FailureProcessingResult.ProceedWithCommit;
        }
    }

    private IList<Curve> GetCurves(ElementId x)
    {
        // Only top-level Curve objects of the element's geometry are taken, so curves nested in
        // geometry instances are skipped.
        return _doc.GetElement(x).get_Geometry(new Options()).OfType<Curve>().Select(xx => xx).ToList();
    }

    public void ConfigureFailureHandling(Document doc, Transaction transaction)
    {
        _doc = doc;
        var options = transaction.GetFailureHandlingOptions();
        options.SetFailuresPreprocessor(this);
        transaction.SetFailureHandlingOptions(options);
        _curves = new List<Curve>();
    }

    public IList<Curve> GetCollectedCurves()
    {
        return _curves;
    }

    private bool IsReferenceFailure(FailureMessageAccessor a)
    {
       return  _ids.Contains(a.GetFailureDefinitionId().Guid);
    }
}
