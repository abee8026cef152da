/*
 * Represents one numbered test model. The display name and file path are built from resource
 * strings and the index. The active document is preferred, and the file is opened only when no UI
 * document is active, which also marks the document for closing. Helpers select elements by
 * markers in their instance comments and compare id lists.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names
#pragma warning disable 1591

internal sealed class TestDocument : INamed
{
  private readonly UIApplication myUIApplication;
  private readonly int myIndex;
  private bool myIsOpenedByTest;
  private Document myDocument;
  private string myDirectory = ResourceStrings.Get(81277535);

  public TestDocument(UIApplication fUIApplication, int fIndex)
  {
    myUIApplication = fUIApplication;
    myIndex = fIndex;
    myIsOpenedByTest = false;
  }

  public string Name
  {
    get { return ResourceStrings.Get(81277677) + myIndex.ToString(); }
  }

  private bool AreSameIds(IList<ElementId> fFirst, IList<ElementId> fSecond)
  {
    // Checks for equal counts plus containment in both directions. Duplicates are not counted, so
    // 1,1,2 and 1,2,2 compare as the same.
    if (fFirst.Count != fSecond.Count)
    {
      return false;
    }
    return fFirst.All(fSecond.Contains) && fSecond.All(fFirst.Contains);
  }

  private IList<ElementId> GetSurfaceElementIds()
  {
    return new FilteredElementCollector(myDocument).WhereElementIsNotElementType()
      .Where(IsSurfaceElement)
      .Select(fElement => fElement.Id).ToList();
  }

  private bool IsSurfaceElement(Element fElement)
  {
    // AsValueString reads the comment text. A missing parameter or value gives null, which
    // GetValueOrDefault turns into false.
    bool? isSurface = fElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsValueString()?.Contains("НА.");
    return isSurface.GetValueOrDefault();
  }

  private IList<Element> GetLinkElements()
  {
    return new FilteredElementCollector(myDocument).WhereElementIsNotElementType()
      .Where(IsLinkElement).ToList();
  }

  private bool IsLinkElement(Element fElement)
  {
    bool? isLink = fElement.get_Parameter(BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS)?.AsValueString()?.Contains(ResourceStrings.Get(81277158));
    return isLink.GetValueOrDefault();
  }

  private Document GetDocument(UIApplication fUIApplication)
  {
    return GetActiveDocument(fUIApplication) ?? OpenTestDocument(fUIApplication);
  }

  private Document OpenTestDocument(UIApplication fUIApplication)
  {
    // The flag is set here so that CloseDocument closes only documents this object opened.
    myIsOpenedByTest = true;
    string filePath = Path.Combine(myDirectory, ResourceStrings.Get(81277177) + myIndex.ToString() + ResourceStrings.Get(81265507));
    return fUIApplication.Application.OpenDocumentFile(filePath);
  }

  private Document GetActiveDocument(UIApplication fUIApplication)
  {
    // Returns null when no UI document is active, which makes GetDocument open the file instead.
    return fUIApplication.ActiveUIDocument?.Document;
  }

  public void CloseDocument()
  {
    if (myIsOpenedByTest)
    {
      myDocument?.Close(false);
    }
  }
}
