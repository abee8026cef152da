/*
 * Treats two references as equal when both ElementId and LinkedElementId match, ignoring the rest
 * of the reference. Hashing adds the two id values and truncates the sum to int. For example, ids
 * 5 and 7 hash to 12, as do 7 and 5, and Equals still tells those two apart.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.RevitExporterNS
{
  public class ReferenceComparer : IEqualityComparer<Reference>
  {
    public bool Equals(Reference? x, Reference? y)
    {
      if (x == null && y == null)
      {
        return true;
      }
      if (x == null || y == null)
      {
        return false;
      }

      if (x.ElementId.Equals(y.ElementId))
      {
        return x.LinkedElementId.Equals(y.LinkedElementId);
      }
      return false;
    }

    public int GetHashCode(Reference reference)
    {
      return (int)(reference.ElementId.Value + reference.LinkedElementId.Value);
    }
  }
}
