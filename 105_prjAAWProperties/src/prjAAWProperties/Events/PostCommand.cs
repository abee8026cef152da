using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace prjAAWProperties.Events
{
    /// <summary>
    /// Callback that receives the references picked during selection.
    /// </summary>
    public delegate void PostCommand(IList<Reference> referenceList);
}
