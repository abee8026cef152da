/*
 * SetViews takes a Document, a list of views, element ids and a category id. The remaining calls
 * take a BuiltInCategory to unhide or a single ElementId to hide or unhide, and
 * HideElementOnEachViewExcept also takes the View to leave out.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.IniViewStateProviderNS
{
    internal interface IIniViewStateProvider
    {
        void SetViews ( Document doc , IList<View> views ,
                        IList<ElementId> elemIds , ElementId topoElemCategoryId );
        
        void UnhideCategoryOnEachView ( BuiltInCategory builtInCategory );
        void UnhideElementOnEachView ( ElementId elemeId );
        void HideElementOnEachView ( ElementId elemeId );
        void HideElementOnEachViewExcept (ElementId elemId, View view);
    }
}
