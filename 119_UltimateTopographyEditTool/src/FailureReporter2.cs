using System;
using Autodesk.Revit.DB;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#nullable disable
/// <summary>
/// Posts a warning identified by a fixed GUID to the document.
/// </summary>
internal sealed class FailureReporter2 : IStartable
{
  public Guid GetFailureId() => new Guid(StringResolver.Lookup2(-1193617340));

  /// <summary>
  /// PostFailure needs an open transaction on the document, so callers must start one first.
  /// </summary>
  public void StartFor(Document document)
  {
    FailureMessage message = new FailureMessage(new FailureDefinitionId(this.GetFailureId()));
    document.PostFailure(message);
  }
}
