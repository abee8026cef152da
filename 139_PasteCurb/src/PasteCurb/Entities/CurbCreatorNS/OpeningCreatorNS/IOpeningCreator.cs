using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;

namespace PasteCurb.Entities.CurbCreatorNS.OpeningCreatorNS
{
    public interface IOpeningCreator
    {
        IList<Element> Create(Railing railing, double offset);
    }
}
