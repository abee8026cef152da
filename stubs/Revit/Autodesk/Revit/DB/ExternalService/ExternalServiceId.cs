// Stand-in for the host (Revit API): the id of an external service.
using System;

namespace Autodesk.Revit.DB.ExternalService
{
    public class ExternalServiceId
    {
        public ExternalServiceId(Guid guid)
        {
            Guid = guid;
        }

        public override bool Equals(object obj) => obj is ExternalServiceId other && other.Guid == Guid;

        public override int GetHashCode() => Guid.GetHashCode();

        public Guid Guid { get; }
    }
}
