/*
 * Wraps one TransactionGroup that the add-in keeps open across several steps. Each method checks
 * the stored group's status first, so Commit and Rollback do nothing when no group exists or it is
 * no longer Started. A new group is only opened when one is needed or explicitly asked for, and
 * DocForTransactionGroup keeps the document of the last started group.
 */
using Autodesk.Revit.DB;

namespace PlantingFamilyManager.Handlers
{
    public class TransactionManager
    {
        #region Fields

        private Document _docForTransactionGroup;
        private TransactionGroup _transGroup;

        #endregion

        #region Init

        public TransactionManager() { }

        #endregion

        #region Properties

        public Document DocForTransactionGroup
        {
            get { return _docForTransactionGroup; }
            set { _docForTransactionGroup = value; }
        }

        #endregion

        #region Methods
        /// <summary>
        ///     First rollback all unrolled groups
        /// </summary>
        /// <param name="doc"></param>
        public void StartAfterRollback(Document doc)
        {
            // Check if need to Rollback an active group
            bool unrolledGroupAlreadyStarted = _transGroup != null;
            // A group still in the Started state is rolled back before a new one opens; a group
            // that has already finished is simply replaced.
            if (unrolledGroupAlreadyStarted)
            {
                bool activeGroup = _transGroup.GetStatus().Equals(TransactionStatus.Started);
                if (activeGroup)
                {
                    _transGroup.RollBack();
                }
            }

            // Start new group
            _docForTransactionGroup = doc;
            _transGroup = new TransactionGroup(doc, LocalizationHelper.Localize("S-Work"));
            _transGroup.Start();
        }

        /// <summary>
        ///     Safe Start Transaction Group
        /// </summary>
        /// <param name="doc"></param>
        public void StartOrContinue(Document doc)
        {
            // If transgroup is not started, start it
            // Else check if it started and done, start it
            bool notUnrolled = _transGroup != null;
            // A group still Started is kept as it is, even if doc is a different document. A null
            // or finished group is replaced by a new one on doc.
            if (notUnrolled)
            {
                bool statusUnrolled = _transGroup.GetStatus().Equals(TransactionStatus.Started);
                if (statusUnrolled)
                {
                    return;
                }
            }

            _docForTransactionGroup = doc;
            _transGroup = new TransactionGroup(doc, LocalizationHelper.Localize("S-Work"));
            _transGroup.Start();
        }

        /// <summary>
        ///     Safe Commit Transaction Group
        /// </summary>
        public void Commit()
        {
            bool isTransGroup = _transGroup != null;
            if (isTransGroup)
            {
                bool needCommit = _transGroup.GetStatus().Equals(TransactionStatus.Started);
                if (needCommit)
                {
                    // Assimilate merges the group's committed transactions into one undo entry,
                    // named by the localized S-Work text.
                    _transGroup.Assimilate();
                }
            }
        }

        /// <summary>
        ///     Safe Rollback Transaction Group
        /// </summary>
        public void Rollback()
        {
            bool isTransGroup = _transGroup != null;
            if (isTransGroup)
            {
                // Only a group still in the Started state is rolled back; otherwise nothing
                // happens.
                bool needCommit = _transGroup.GetStatus().Equals(TransactionStatus.Started);
                if (needCommit)
                {
                    _transGroup.RollBack();
                }
            }
        }

        /// <summary>
        /// Returns false when no group has been created yet.
        /// </summary>
        public bool HasStarted()
        {
            bool isStarted = _transGroup != null && _transGroup.HasStarted();
            return isStarted;
        }

        #endregion
    }
}
