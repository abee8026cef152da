/*
 * Contract that explodes a LinkElement in a Revit Document and reports a ViewResult.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Common;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.RoadExploderNS
{
    internal interface IExploder

    {
        ViewResult Explode(Document doc, LinkElement linkElement);
    }
}
