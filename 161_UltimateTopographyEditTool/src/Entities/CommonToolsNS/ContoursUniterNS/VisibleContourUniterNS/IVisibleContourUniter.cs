/*
 * Declares uniting a list of VisibleContour objects in a Document, with no return value.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ContoursUniterNS.VisibleContourUniterNS
{
    internal interface IVisibleContourUniter
    {
        void Unite(Document doc, IList<VisibleContour> visibleContours);
    }
}
