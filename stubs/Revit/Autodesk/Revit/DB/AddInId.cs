// Stand-in for the host (Revit API): the id of an add-in.
using System;

namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        private readonly Guid _guid;

        public AddInId(Guid guid)
        {
            _guid = guid;
        }

        public Guid GetGUID() => _guid;
    }
}
