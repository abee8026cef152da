// Stand-in for the host (Revit API): the id of an add-in.
using System;
namespace Autodesk.Revit.DB
{
    public class AddInId
    {
        public AddInId(Guid value)
        {
            Value = value;
        }
        public Guid GetGUID() => Value;
        private Guid Value { get; }
    }
}
