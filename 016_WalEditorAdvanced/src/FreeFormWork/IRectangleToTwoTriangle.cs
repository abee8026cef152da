/*
 * Declares Converting, which turns one list of points into a list of point lists.
 */
using Autodesk.Revit.DB;

using System.Collections.Generic;

using WalEditorAdvanced.Enums;

using WalEditorAdvancedData;



namespace WalEditorAdvanced.FreeFormWork

{

    internal interface IRectangleToTwoTriangle

        { List<List<XYZ>> Converting(List<XYZ> list); }

}
