/*
 * One Show method that takes the Revit Document and returns nothing.
 */
using Autodesk.Revit.DB;

namespace ResultingSurfaceIoC.Entities.SaveDialogNS
{
  public interface ISaveDialog
  {
    void Show(Document doc);
  }
}
