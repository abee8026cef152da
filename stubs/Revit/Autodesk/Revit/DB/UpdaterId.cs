// Stand-in for the host (Revit API): the id of an updater (add-in id and updater GUID).
using System;
namespace Autodesk.Revit.DB
{
    public class UpdaterId
    {
        public UpdaterId(AddInId addInId, Guid updaterGuid)
        {
            AddInId = addInId;
            Guid = updaterGuid;
        }
        public AddInId AddInId { get; }
        public override bool Equals(object obj) => obj is UpdaterId other && other.Guid == Guid && other.AddInId.GetGUID() == AddInId.GetGUID();
        public Guid GetGUID() => Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        private Guid Guid { get; }
    }
}
