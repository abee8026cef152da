/*
 * Maps each sketch classification kind to a delete-failure reporter. The parameterless Validate
 * builds one reporter of each of the four kinds and calls DefineFailure on each of them. The
 * overload that takes a document builds a reporter for the given kind and returns the result of
 * its PostDeleteFailure for the element ids.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
namespace CurveDrawerNS; // the curve drawer's own classes: other parts hold global classes of the same names

internal sealed class ActionRunner : IElementValidator
{
    public void Validate()
    {
        // A new list of new reporters is built on every call, so no reporter instance is kept
        // between calls.
        IList<DeleteFailureReporter> reporters = CreateReporters();
        foreach (DeleteFailureReporter reporter in reporters)
        {
            reporter.DefineFailure();
        }
    }

    private IList<DeleteFailureReporter> CreateReporters()
    {
        return new List<DeleteFailureReporter>
        {
            new SketchCommandMessages(),
            new SketchMessageSet(),
            new SketchingToolInfo(),
            new SketchErrorMessages()
        };
    }

    public bool Validate(Document document, ClassificationKind kind, IList<ElementId> elementIds)
    {
        DeleteFailureReporter reporter = CreateReporter(kind);
        if (reporter == null)
        {
            return false;
        }

        return reporter.PostDeleteFailure(document, elementIds);
    }

    private DeleteFailureReporter CreateReporter(ClassificationKind kind)
    {
        // Each call creates a fresh reporter. Any kind outside these four cases yields null, and
        // Validate turns that null into false before any reporter runs.
        switch (kind)
        {
            case ClassificationKind.SketchCommand:
                return new SketchCommandMessages();
            case ClassificationKind.SketchMessage:
                return new SketchMessageSet();
            case ClassificationKind.SketchingTool:
                return new SketchingToolInfo();
            case ClassificationKind.SketchError:
                return new SketchErrorMessages();
            default:
                return null;
        }
    }
}
