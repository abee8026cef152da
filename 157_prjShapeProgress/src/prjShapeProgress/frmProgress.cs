/*
 * Shows a progress window whose bars other code drives through the public ProgressBar properties.
 * Its Cancel button hands the stored transaction and transaction group to a delegate, then closes
 * the form. Both constructors set up the language manager, build the controls and hook Load, which
 * replaces the designer's default captions with localized ones.
 */
using System;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using prjShapeProgress.Common.MultilangManagerNS;

namespace prjShapeProgress
{
    public partial class frmProgress
    {
        /// <summary>
        /// Set only by the three-argument constructor, along with the two transaction fields that
        /// it is called with.
        /// </summary>
        private mFunctions.delegFunction df;
        private Transaction TransTemp;
        private TransactionGroup GroupTrans;
        public frmProgress()
        {
            // Runs before InitializeComponent, which already calls the manager for the form icon.
            MultiLangManager.Init();
            InitializeComponent();
            Load += frmProgress_Load;
        }

        public frmProgress(mFunctions.delegFunction dff, Transaction TransTemp, TransactionGroup GroupTrans)
        {
            MultiLangManager.Init();
            this.TransTemp = TransTemp;
            df = dff;
            this.GroupTrans = GroupTrans;
            InitializeComponent();
            Load += frmProgress_Load;
        }

        private void frmProgress_Load(object sender, EventArgs e)
        {
            Text = MultiLangManager.GetValue(MultiLangKey.ID_0037);
            lbCalculation.Text = MultiLangManager.GetValue(MultiLangKey.ID_0027);
            btnCancel.Text = MultiLangManager.GetValue(MultiLangKey.ID_0000);
            lbReadTopolines.Text = MultiLangManager.GetValue(MultiLangKey.ID_0033);
            gbReadData.Text = MultiLangManager.GetValue(MultiLangKey.ID_0026);
            lbReadSurface.Text = MultiLangManager.GetValue(MultiLangKey.ID_0032);
            lbSplitLines.Text = MultiLangManager.GetValue(MultiLangKey.ID_0034);
            gbСalculation.Text = MultiLangManager.GetValue(MultiLangKey.ID_0027);
            gbAdd.Text = MultiLangManager.GetValue(MultiLangKey.ID_0016);
            lbPoints.Text = MultiLangManager.GetValue(MultiLangKey.ID_0025);
        }

        private void Button1_Click(object sender, EventArgs e)
        {
            // The form closes only after the delegate returns.
            df(TransTemp, GroupTrans);
            Close();
        }
    }
}
