using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace WalEditorAdvanced.OldInstancesWork
{
    /// <summary>
    /// Families are equal when they are the same element of the same document.
    /// </summary>
    internal class FamilyEqualityComparer : IEqualityComparer<Family>
    {
        public bool Equals(Family x, Family y) =>
            ReferenceEquals(x, y) || x != null && y != null && x.Document == y.Document && x.Id == y.Id;

        public int GetHashCode(Family obj) => obj?.Id.GetHashCode() ?? 0;
    }
}
