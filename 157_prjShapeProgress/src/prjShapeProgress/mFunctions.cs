using Autodesk.Revit.DB;

namespace prjShapeProgress
{
    /// <summary>
    /// The callback that the progress window runs on cancel, with the open transaction and its group.
    /// </summary>
    public static class mFunctions
    {
        public delegate int delegFunction(Transaction transaction, TransactionGroup group);
    }
}
