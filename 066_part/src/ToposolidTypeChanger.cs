/*
 * Swaps a toposolid to a type taken from the tool context, lets an elevation range apply its
 * values to the element, then moves every shape point by the gap between two of the range's
 * elevations. The two-argument entry point runs in a fixed order: it sets the document, changes
 * the type inside its own transaction, shifts the points, and stores the edited toposolid. The
 * parameterless overload reuses that stored element and the saved type id, so it must run after
 * the first overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Autodesk.Revit.DB;
using UltimateTopographyEditTool.Entities.CommonToolsNS.DynamicView.GlobalConstants;
using UltimateTopographyEditTool.Entities.CommonToolsNS.GlobalConstants;
using UltimateTopographyEditTool.Entities.CommonToolsNS.JournalListenerNS;
using UltimateTopographyEditTool.Entities.GlobalElements.EditTool.GlobalConstants;
namespace UltimateTopographyEditTool.GlobalNS; // the tool's own global classes, together: other parts hold global classes of the same names

#nullable disable

internal sealed class ToposolidTypeChanger : EditToolBase
{
  private readonly ToolContext toolContext;
  private readonly FailureTracker failureTracker;
  private readonly OptionsProvider optionsProvider;
  /// <summary>
  /// Set inside the type-change transaction and deleted by the parameterless overload.
  /// </summary>
  private Autodesk.Revit.DB.ElementId temporaryTypeId;
  private Document document;
  private Toposolid editedToposolid;

  public ToposolidTypeChanger(
    ToolContext upApp,
    FailureTracker transactionGroupContainer,
    OptionsProvider transactionContainer)
  {
    this.toolContext = upApp;
    this.failureTracker = transactionGroupContainer;
    this.optionsProvider = transactionContainer;
  }

  public void __neb21c78daefe9dc3a6b87224(SlabShape groupOperator, EditRequest operationOperator)
  {
    // This must come first, because ChangeType and the parameterless overload both read the stored
    // document.
    this.SetDocument(groupOperator);
    // An element that is not a Toposolid gives null here, and the later ChangeTypeId call then
    // throws.
    Toposolid toposolid = this.document.GetElement(groupOperator.Id) as Toposolid;
    ElevationRange elevationRange = this.toolContext.__nefc8f258175c2b097245c60d();
    this.ChangeType(toposolid, elevationRange);
    this.ShiftPoints(elevationRange, groupOperator);
    this.editedToposolid = toposolid;
  }

  private void SetDocument(SlabShape adjustmentContainer)
  {
    this.document = adjustmentContainer.Document;
  }

  private void ShiftPoints(ElevationRange liveTypeParamRef, SlabShape adjustmentContainer)
  {
    double num1 = liveTypeParamRef.lql();
    double num2 = liveTypeParamRef.lqr();
    // For example, values of 12.0 and 10.5 give a delta of 1.5, so a handle whose lxu is 2.0 gets
    // the elevation 3.5; a delta under 1E-05 leaves the shape untouched.
    double newBaseElevationDelta = num1 - num2;
    if (Math.Abs(newBaseElevationDelta) < 1E-05)
      return;
    List<PointHandle> list = ((IEnumerable<XYZ>) adjustmentContainer.__nf1bd3fa1826a3db08af790bc()).Select<XYZ, PointHandle>((Func<XYZ, PointHandle>) (x => new PointHandle(new Point(x.X, x.Y)))).ToList<PointHandle>();
    adjustmentContainer.__nf1bd3fa1826a3db08af790bc((IList<PointHandle>) list, (IList<double>) list.Select<PointHandle, double>((Func<PointHandle, double>) (y => y.lxu + newBaseElevationDelta)).ToList<double>());
  }

  private void ChangeType(Toposolid toposolid, ElevationRange liveTypeParamRef)
  {
    Transaction transaction = new Transaction(this.document);
    try
    {
      ((FailureHandlerHost) this.failureTracker).Set(transaction);
      // The failure handler is attached before Start. If Commit is not reached, disposing the
      // started transaction rolls the change back.
      transaction.Start(ResourceStrings.jrn(783037600));
      this.temporaryTypeId = this.toolContext.__nefc8f258175c2b097245c60d();
      ((Element) toposolid).ChangeTypeId(this.toolContext.__nefc8f258175c2b097245c60d());
      liveTypeParamRef.lqq((Element) toposolid);
      transaction.Commit();
    }
    finally
    {
      ((IDisposable) transaction).Dispose();
    }
  }

  public void __neb21c78daefe9dc3a6b87224()
  {
    this.toolContext.__nefc8f258175c2b097245c60d((Element) this.editedToposolid);
    // Document.Delete needs an open transaction, so the caller must have one running.
    this.document.Delete(this.temporaryTypeId);
  }
}
