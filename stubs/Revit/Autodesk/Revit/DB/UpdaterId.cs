// Stand-in for the host (Revit API): the id of an updater: the add-in id and the updater guid.
using System;

namespace Autodesk.Revit.DB
{
    public class UpdaterId : IEquatable<UpdaterId>
    {
        public UpdaterId(AddInId addInId, Guid guid)
        {
            AddInId = addInId;
            Guid = guid;
        }

        public AddInId AddInId { get; }

        public override bool Equals(object obj) => Equals(obj as UpdaterId);

        public bool Equals(UpdaterId other) => other != null && other.Guid == Guid && Equals(other.AddInId?.GetGUID(), AddInId?.GetGUID());

        public override int GetHashCode() => Guid.GetHashCode();

        public Guid GetGUID() => Guid;

        public Guid Guid { get; }
    }
}
