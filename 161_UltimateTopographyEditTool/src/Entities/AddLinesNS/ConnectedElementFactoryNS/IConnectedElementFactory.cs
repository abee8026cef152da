/*
 * Turns one Reference into a list of reference lists, an IList of List<Reference>.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace UltimateTopographyEditTool.Entities.AddLinesNS.ConnectedElementFactoryNS
{
    internal interface IConnectedElementFactory
    {
        IList<List<Reference>> Create(Reference reference);
    }
}
