using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System;
using UltimateTopographyEditTool.Entities.CommonToolsNS.PressKeyNS;

namespace ResultingSurfaceIoC; // the surface tool's own classes: other parts hold global classes of the same names

/// <summary>
/// The pick of elements in a rectangle drawn on the view: its corners on screen and whether it is active.
/// </summary>
internal interface EditCommandBase
{
    void Initialize(UIApplication UiApplication);
    void SetActive(bool bl);
    ValueTuple<Point, Point> GetClickCategoryGUIPoints();
}
