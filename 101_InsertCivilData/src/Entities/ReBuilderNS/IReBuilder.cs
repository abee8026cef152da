/*
 * Contract that rebuilds a LinkElement inside a given Revit Document.
 */
using Autodesk.Revit.DB;
using InsertCivilData.Entities.MainViewItemNS;

namespace InsertCivilData.Entities.ReBuilderNS
{
    internal interface IReBuilder
    {
        void Rebuild(Document doc, LinkElement linkElement);
    }
}
