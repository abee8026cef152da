/*
 * Declares Get, mapping a list of XYZ points in a Document to another XYZ list.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.CommonToolsNS.ConvexHullNS
{
    internal interface IConvexHullCreator
    {
        IList<XYZ> Get(Document doc, IList<XYZ> points);
    }
}
