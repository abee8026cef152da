using System.Collections.Generic;
using Autodesk.Revit.DB;
using PasteCurb.Common.Enumerations;

namespace PasteCurb.Entities.CurbCreatorNS.HostSetterNS
{
    public interface IHostSetter
    {
        CurbCreationResult SetHosts(IList<Element> railings);
    }
}
