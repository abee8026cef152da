using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB;
using ResultingSurfaceIoC.Entities.LineNS;
using System.Linq;
using System.Runtime.CompilerServices;
using System;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// Tells whether an element is left out of the surface (marked by the tool's own storage).
/// </summary>
internal interface ElementExclusionChecker
{
    /// <summary>True when the element carries the tool's exclusion mark.</summary>
    bool IsExcluded(Element element);

    /// <summary>The same test, under the name the topography pick filter calls.</summary>
    bool AllowElement(Element element);
}
