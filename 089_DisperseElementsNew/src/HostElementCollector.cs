/*
 * Contract returning a list of host references collected from a view.
 */
using View = Autodesk.Revit.DB.View;
using System.Collections.Generic;
using Autodesk.Revit.DB;

internal interface HostElementCollector
{
    IList<Reference> GetHostReferences(View view);
}
