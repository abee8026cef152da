/*
 * A failure preprocessor that deletes every warning and rolls the transaction back whenever any
 * error is present. Before rolling back, it resolves only the slab-shape-edit-failed errors and
 * sets DeletedErrors so callers can read it afterwards. With no errors the transaction continues.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
namespace ShapeByTopography;

public class ErrorSwallowerWarningsDelete : IFailuresPreprocessor
{
  Document doc;
  /// <summary>
  /// Starts false and is only ever set to true, so one instance reports whether any rollback
  /// happened while it was in use.
  /// </summary>
  public bool DeletedErrors;
    public ErrorSwallowerWarningsDelete()
  {
    DeletedErrors = false;
  }
  public void setDocument(Document myDoc)
  {
    this.doc = myDoc;
  }

  public FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor)
  {
    IList<FailureMessageAccessor> warnings = failuresAccessor.GetFailureMessages(FailureSeverity.Warning);
    {
      foreach (FailureMessageAccessor warning in warnings)
      {
        failuresAccessor.DeleteWarning(warning);
      }
    }
    // Errors are counted after the warnings are deleted, since the two severities are separate
    // lists.
    int errorCount = failuresAccessor.GetFailureMessages(FailureSeverity.Error).Count;
    if (errorCount>0)
    {
      IList<FailureMessageAccessor> errors = GetErrors(failuresAccessor);

      // Errors of other kinds stay unresolved, yet the transaction is rolled back in every error
      // case.
      failuresAccessor.ResolveFailures(errors);
      DeletedErrors = true;
      return FailureProcessingResult.ProceedWithRollBack;
    }
    else
    {
      return FailureProcessingResult.Continue;
    }
  }

  IList<FailureMessageAccessor> GetErrors(
    FailuresAccessor failuresAccessor)
  {
    var ids = new List<FailureDefinitionId>
    {
      BuiltInFailures.SlabShapeFailures.SlabShapeEditFailedError
    };
    return failuresAccessor.GetFailureMessages(FailureSeverity.Error).Where(
      f => ids.Any(i => i.Equals(f.GetFailureDefinitionId()))).
      ToList();
  }
}
