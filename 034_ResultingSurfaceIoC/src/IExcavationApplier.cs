using Autodesk.Revit.DB;
using System.Collections.Generic;

internal interface IExcavationApplier
{
  void ApplyExcavation(Document doc, IList<SurfaceData> surfaces, bool flag);
}
