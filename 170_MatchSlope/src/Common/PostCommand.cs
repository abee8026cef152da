/*
 * Callback taking a list of Revit references, handed to handlers via SetPostCommand.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace MatchSlope.Common
{
  public delegate void PostCommand(IList<Reference> referenceList);
}
